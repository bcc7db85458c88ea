// Stand-in for the NativeToolkit device plugin: records alerts and rate prompts; the rate answer is a setting.
using System;
using System.Collections.Generic;

public static class NativeToolkit
{
    public static readonly List<(string Title, string Message)> Alerts = new List<(string Title, string Message)>();

    public static readonly List<(string Title, string Message)> RatePrompts = new List<(string Title, string Message)>();

    // The button the user picks in the rate prompt (the RATE_ANSWER setting); null means the prompt was
    // dismissed with no answer.
    public static string RateAnswer = Environment.GetEnvironmentVariable("RATE_ANSWER");

    // The alert has one button, so its callback always hears true.
    public static void ShowAlert(string title, string message, Action<bool> callback = null, string btnText = "OK")
    {
        Alerts.Add((title, message));
        if (callback != null)
        {
            callback(true);
        }
    }

    public static void RateApp(string title, string message, string positiveBtnText, string neutralBtnText,
        string negativeBtnText, string appleId, Action<string> callback)
    {
        RatePrompts.Add((title, message));
        if (RateAnswer != null && callback != null)
        {
            callback(RateAnswer);
        }
    }

    internal static void ResetState()
    {
        Alerts.Clear();
        RatePrompts.Clear();
        RateAnswer = Environment.GetEnvironmentVariable("RATE_ANSWER");
    }
}
