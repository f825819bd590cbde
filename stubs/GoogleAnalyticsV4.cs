// Stand-in for the Google Analytics plug-in: no analytics server is reached; each hit prints.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("Analytics: session started");
    }

    public void LogEvent(EventHitBuilder hit)
    {
        Debug.Log("Analytics: event " + hit.category + " / " + hit.action);
    }

    public void LogScreen(string screen)
    {
        Debug.Log("Analytics: screen " + screen);
    }
}

public class EventHitBuilder
{
    internal string category, action;

    public EventHitBuilder SetEventCategory(string category)
    {
        this.category = category;
        return this;
    }

    public EventHitBuilder SetEventAction(string action)
    {
        this.action = action;
        return this;
    }
}
