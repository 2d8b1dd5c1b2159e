// Stand-in for the device's native alert dialog: an alert with a title and a message, here recorded in
// Shown and printed.
using System.Collections.Generic;
using UnityEngine;

public static class NativeAlert
{
    public class Alert
    {
        public readonly string Title;
        public readonly string Message;

        public Alert(string title, string message)
        {
            Title = title;
            Message = message;
        }
    }

    /// <summary>Alerts shown, in order.</summary>
    public static List<Alert> Shown { get { return s_shown ?? (s_shown = new List<Alert>()); } }
    private static List<Alert> s_shown;

    public static void Show(string title, string message)
    {
        Shown.Add(new Alert(title, message));
        Debug.Log("[ALERT] " + title + ": " + message);
    }
}
