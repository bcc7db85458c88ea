/*
 * Key-value string and bool storage with defaults. ScoreModule keeps each board's best here as a
 * string keyed by board id.
 */
namespace Root
{
    public interface IDataService
    {
        string GetString(string key, string defaultValue);

        void SetString(string key, string value);

        bool GetBool(string key, bool defaultValue);

        void SetBool(string key, bool value);

        bool HasKey(string key);
    }
}
