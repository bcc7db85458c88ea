/*
 * Settings for a local notification. Type says whether it fires a delay after a pause or at a
 * fixed clock time, and the remaining fields give title, messages, sound, vibration and icons.
 * GetRandomMsg picks with the integer Random.Range, whose upper bound is excluded, so every index
 * from 0 to Length - 1 is possible.
 */
using UnityEngine;

namespace DORLAVIA
{
    public enum NotiType
    {
        DELAY,
        STATIC
    }

    [System.Serializable]
    public class TimeStatic
    {
        public int hour;
        public int min;
    }

    public class NotiConfig : ScriptableObject
    {
        public NotiType Type;
        // Minutes from the pause, for DELAY.
        public int TimeDelay;
        // Clock time tomorrow, for STATIC.
        public TimeStatic TimeStatic;
        public bool isTest;
        public string Title;
        public string[] Messages;
        public string Sound;
        public bool IsVibration;
        public string SmallIc;
        public string LargeIc;

        public string GetRandomMsg()
        {
            return Messages[Random.Range(0, Messages.Length)];
        }
    }
}
