/*
 * Reads the local clock as ticks or milliseconds; a tick is 100 nanoseconds, so dividing by 10000
 * gives milliseconds.
 */
using System;

namespace AlnoLor
{
    public static class TimeHelper
    {

        private const float TICK_TO_MILLIS = 0.0001f;        // 10000 times.

        public static long GetNowTicks()
        {
            return DateTime.Now.Ticks;
        }

        public static long GetNowMillions()
        {
            return DateTime.Now.Ticks / 10000;
        }
    }
}
