// Stand-in for the Messenger event helper: listeners by event name, and the Callback delegate they take.
using System;
using System.Collections.Generic;

public delegate void Callback();

public static class Messenger
{
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        eventTable.TryGetValue(eventType, out Delegate d);
        eventTable[eventType] = (Callback)d + handler;
    }

    /// <summary>The key stays, holding null once its last listener goes.</summary>
    public static void RemoveListener(string eventType, Callback handler)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            eventTable[eventType] = (Callback)d - handler;
        }
    }

    public static void Broadcast(string eventType)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            ((Callback)d)?.Invoke();
        }
    }

    public static void Cleanup() => eventTable.Clear();
}
