// Stand-in for the Flurry analytics SDK: records and logs the events sent.
using System.Collections.Generic;

namespace Analytics
{
    public static class FlurryAgent
    {
        public class Event
        {
            public string name;
            public Dictionary<string, string> parameters;
        }

        public static List<Event> events = new List<Event>();

        public static void LogEvent(string name, Dictionary<string, string> parameters)
        {
            // Kept only in memory here; the Flurry agent sends events to its service.
            events.Add(new Event { name = name, parameters = parameters });
            UnityEngine.Debug.Log("Flurry: " + name + " " + (parameters == null ? "" : string.Join(", ", parameters)));
        }
    }
}
