namespace DORLAVIA
{
    /// <summary>
    /// A controller driven by the EventController instead of the engine's own messages.
    /// </summary>
    public interface IEventBehaviour
    {
        void BehaviourStart(EventController eventController);

        void BehaviourUpdate();

        void BehaviourFixedUpdate(float deltaTime);
    }
}
