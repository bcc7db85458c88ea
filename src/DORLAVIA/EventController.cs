using System.Collections.Generic;
using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// The scene's start: finds every controller and listener, starts the controllers once, drives
    /// their updates and hands each raised event to every listener.
    /// </summary>
    public class EventController : MonoBehaviour
    {
        private readonly List<IEventBehaviour> m_Behaviours = new List<IEventBehaviour>();
        private readonly List<IEventListener> m_Listeners = new List<IEventListener>();

        private void Awake()
        {
            Systems.Init();
        }

        private void Start()
        {
            // Listeners are collected before any controller starts, since a controller may raise an
            // event from its BehaviourStart.
            MonoBehaviour[] behaviours = FindObjectsOfType<MonoBehaviour>();
            for (int i = 0; i < behaviours.Length; i++)
            {
                if (behaviours[i] is IEventBehaviour)
                {
                    m_Behaviours.Add((IEventBehaviour)behaviours[i]);
                }
                if (behaviours[i] is IEventListener)
                {
                    m_Listeners.Add((IEventListener)behaviours[i]);
                }
            }

            for (int i = 0; i < m_Behaviours.Count; i++)
            {
                m_Behaviours[i].BehaviourStart(this);
            }
        }

        private void Update()
        {
            for (int i = 0; i < m_Behaviours.Count; i++)
            {
                m_Behaviours[i].BehaviourUpdate();
            }
        }

        private void FixedUpdate()
        {
            for (int i = 0; i < m_Behaviours.Count; i++)
            {
                m_Behaviours[i].BehaviourFixedUpdate(Time.fixedDeltaTime);
            }
        }

        public void RaiseEvent(GameEvent gameEvent, object sender, params object[] param)
        {
            // A listener may raise another event while this one is handed out, so the list is
            // walked by index and stays unchanged.
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                m_Listeners[i].OnEventRaise(gameEvent, sender, param);
            }
        }
    }
}
