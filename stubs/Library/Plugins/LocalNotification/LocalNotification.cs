// Stand-in for the LocalNotification device plugin: keeps the pending notifications in a list instead of the OS.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public sealed class Notification
    {
        public int Id;
        public long DelayMs;
        public string Title;
        public string Message;
        public Color BgColor;
        public bool Sound;
        public bool Vibrate;
        public bool Lights;
        public string SmallIcon;
        public string LargeIcon;
        public string SoundName;
        public string Channel;
    }

    public static readonly List<Notification> Pending = new List<Notification>();

    public static void ClearNotifications()
    {
        Pending.Clear();
    }

    // A notification with the same id replaces the pending one.
    public static void SendNotification(int id, long delayMs, string title, string message, Color bgColor,
        bool sound, bool vibrate, bool lights, string smallIcon, string largeIcon, string soundName, string channel)
    {
        Pending.RemoveAll(n => n.Id == id);
        // The plugin has the OS show the notification after delayMs. Here nothing fires, and an
        // entry stays in Pending until it is replaced, ClearNotifications or ResetState.
        Pending.Add(new Notification
        {
            Id = id,
            DelayMs = delayMs,
            Title = title,
            Message = message,
            BgColor = bgColor,
            Sound = sound,
            Vibrate = vibrate,
            Lights = lights,
            SmallIcon = smallIcon,
            LargeIcon = largeIcon,
            SoundName = soundName,
            Channel = channel
        });
    }

    internal static void ResetState()
    {
        Pending.Clear();
    }
}
