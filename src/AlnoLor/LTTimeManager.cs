using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// Timers on the engine's clock: a timer fires each time its seconds pass, loopCount times, and a
    /// removed timer never fires again.
    /// </summary>
    public class LTTimeManager : MonoSingleton<LTTimeManager>
    {
        class Timer
        {
            public int id;
            public float interval;
            public float nextTime;
            public int remainCount;
            public Action action;
        }

        private readonly List<Timer> _timers = new List<Timer>();
        private int _lastId;

        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        public int AddTimer(float seconds, Action action, int loopCount = 1)
        {
            var timer = new Timer()
            {
                id = ++_lastId,
                interval = seconds,
                nextTime = Time.time + seconds,
                remainCount = loopCount,
                action = action,
            };
            _timers.Add(timer);
            return timer.id;
        }

        public void RemoveTimer(int id)
        {
            _timers.RemoveAll(timer => timer.id == id);
        }

        void Update()
        {
            // A copy, so a timer's action may add or remove timers.
            foreach (var timer in _timers.ToArray())
            {
                if (timer.nextTime > Time.time || !_timers.Contains(timer))
                {
                    continue;
                }
                timer.remainCount--;
                timer.nextTime += timer.interval;
                if (timer.remainCount <= 0)
                {
                    _timers.Remove(timer);
                }
                if (timer.action != null)
                {
                    timer.action();
                }
            }
        }
    }
}
