/*
 * Receives a raised game event with its sender and extra arguments.
 */
namespace DORLAVIA
{
    public interface IEventListener
    {
        void OnEventRaise(GameEvent gameEvent, object sender, params object[] param);
    }
}
