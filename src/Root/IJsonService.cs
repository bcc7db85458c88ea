/*
 * JSON conversion. LeaderBoardModule and LocationModule parse server replies through FromJson.
 */
namespace Root
{
    public interface IJsonService
    {
        string ToJson(object obj);

        T FromJson<T>(string json);
    }
}
