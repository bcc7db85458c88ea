/*
 * Raises the event chosen in the inspector when the button is clicked, passing the button itself
 * as the sender.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    /// <summary>
    /// A button that raises its game event when clicked.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class EventButton : MonoBehaviour
    {
        [SerializeField] private GameEvent m_Event;

        private EventController m_EventController;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (m_EventController == null)
            {
                // The controller is looked up on the first click and cached after that, so it only
                // needs to exist by the time of that click.
                m_EventController = FindObjectOfType<EventController>();
            }
            m_EventController.RaiseEvent(m_Event, this);
        }
    }
}
