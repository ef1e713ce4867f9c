// Stand-in for the analytics service: records and logs each tracked event with its properties.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Mixpanel
{
    public class Event
    {
        public string name;
        public Dictionary<string, object> properties;
    }

    /// <summary>Every event tracked since start (or the last Clear), in order.</summary>
    public static readonly List<Event> Events = new List<Event>();

    public static void Track(string eventName, IDictionary<string, object> properties)
    {
        var copy = properties != null ? new Dictionary<string, object>(properties) : new Dictionary<string, object>();
        lock (Events) Events.Add(new Event { name = eventName, properties = copy });
        Debug.Log("Analytics: " + eventName + " {" + string.Join(", ", copy.Select(p => p.Key + "=" + p.Value)) + "}");
    }

    public static void Clear()
    {
        lock (Events) Events.Clear();
    }
}
