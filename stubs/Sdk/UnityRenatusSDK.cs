// Stand-in for the Renatus tracking SDK: records and logs the events sent.
using System.Collections.Generic;

public class UnityRenatusSDK
{
    public class Event
    {
        public string name;
        public string[] keysAndValues;
    }

    private static UnityRenatusSDK instance;

    public string mac_adress = "00:00:00:00:00:00";

    public List<Event> events = new List<Event>();

    public static UnityRenatusSDK Instance()
    {
        if (instance == null)
            instance = new UnityRenatusSDK();
        return instance;
    }

    public void SendEvent(string name, params string[] keysAndValues)
    {
        events.Add(new Event { name = name, keysAndValues = keysAndValues });
        UnityEngine.Debug.Log("Renatus: " + name + " " + string.Join(",", keysAndValues));
    }
}
