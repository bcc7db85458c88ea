using System;
using System.Collections.Generic;
using DORLAVIA;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Hears every raised event, keeps it, and prints it when asked.
    /// </summary>
    public class EventLog : MonoBehaviour, IEventListener
    {
        public bool Print;
        public readonly List<string> Events = new List<string>();

        public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param)
        {
            string line = gameEvent.ToString();
            if (param != null)
            {
                foreach (object p in param)
                {
                    line += " " + Describe(p);
                }
            }
            Events.Add(line);
            if (Print)
            {
                Console.WriteLine("event: " + line);
            }
        }

        private static string Describe(object value)
        {
            if (value is object[])
            {
                return "[" + string.Join(", ", Array.ConvertAll((object[])value, Describe)) + "]";
            }
            return value == null ? "null" : value.ToString();
        }
    }
}
