/*
 * Converts int or byte millisecond counts to float seconds; for example, 1500 times 0.001 gives
 * 1.5.
 */
namespace AlnoLor.Utils
{
    public static class TimeUtils
    {
        public const float MILLI_TO_SECOND = 0.001f;  // 千分之一倍

        public static float GetFromMillisecond(int time)
        {
            return time * MILLI_TO_SECOND;
        }

        public static float GetFromMillisecond(byte time)
        {
            return time * MILLI_TO_SECOND;
        }
    }
}
