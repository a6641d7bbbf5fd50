using System;
using System.Collections.Generic;
using UnityEngine;

// A timer list ticked by the game manager: a timer calls its action once when due and stays live
// until it is removed, so the count tells what is still to come or alive.
public class stg3DTime
{
    public static stg3DTime time = new stg3DTime();

    public class timerData
    {
        public float delay;
        public Action action;
        // what the timer brought in
        public MonoBehaviour target;
    }

    public List<timerData> timers = new List<timerData>();

    public timerData addTimer(float delay, Action action)
    {
        timerData t = new timerData { delay = delay, action = action };
        timers.Add(t);
        return t;
    }

    public void tick(float deltaTime)
    {
        foreach (timerData t in timers.ToArray())
        {
            if (t.action == null)
            {
                continue;
            }
            t.delay -= deltaTime;
            if (t.delay <= 0)
            {
                Action action = t.action;
                t.action = null;
                action();
            }
        }
    }

    public int getTimersCount()
    {
        return timers.Count;
    }
}
