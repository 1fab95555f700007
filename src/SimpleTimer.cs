using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleTimer : MonoBehaviour
{
    /// <summary>
    /// Every running timer, so the level's timers can be removed together.
    /// </summary>
    private static List<SimpleTimer> timers = new List<SimpleTimer>();

    public float leftTime;

    public float basicTime;

    public bool OnPause;

    /// <summary>
    /// Global timers (the lives timer) outlive the level.
    /// </summary>
    public bool IsGlobal;

    private Action action;

    public static SimpleTimer SetTimeout(Action action, float seconds)
    {
        SimpleTimer timer = new GameObject("SimpleTimer").AddComponent<SimpleTimer>();
        timer.action = action;
        timer.leftTime = seconds;
        timer.basicTime = seconds;
        timers.Add(timer);
        return timer;
    }

    /// <summary>
    /// A removed timer is disabled at once, so it cannot fire in the frame it is destroyed.
    /// </summary>
    public static void RemoveTimer(SimpleTimer timer)
    {
        timers.Remove(timer);
        if (timer != null && timer.enabled)
        {
            timer.enabled = false;
            Destroy(timer.gameObject);
        }
    }

    public static void RemoveLevelTimers()
    {
        foreach (SimpleTimer timer in timers.FindAll(t => !t.IsGlobal))
        {
            RemoveTimer(timer);
        }
    }

    void Update()
    {
        if (OnPause)
            return;

        leftTime -= Time.deltaTime;
        if (leftTime <= 0)
        {
            RemoveTimer(this);
            if (action != null)
                action();
        }
    }

    /// <summary>
    /// Takes the time left as the full time, which the timer circles divide by.
    /// </summary>
    public void UpdateTimer()
    {
        basicTime = leftTime;
    }

    /// <summary>
    /// "MM:SS" gives the time left rounded up, e.g. 61.2 s is "01:02".
    /// </summary>
    public string GetTimeString(string format)
    {
        int seconds = Mathf.Max(0, (int)Math.Ceiling(leftTime));
        return format.Replace("MM", (seconds / 60).ToString("00")).Replace("SS", (seconds % 60).ToString("00"));
    }
}
