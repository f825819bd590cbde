// Stand-in for the OneSignal push plug-in: no push server is reached. It keeps the handler that
// Init registers and hands it each notification that the start program delivers.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    static NotificationReceived handler;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived notificationHandler)
    {
        handler = notificationHandler;
        Debug.Log("Push: registered");
    }

    /// <summary>A notification arrives while the game is open.</summary>
    public static void Deliver(string message, Dictionary<string, object> additionalData)
    {
        if (handler != null)
        {
            handler(message, additionalData, true);
        }
    }
}
