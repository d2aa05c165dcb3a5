namespace AlnoLor.FixedMath
{
    /// <summary>
    /// Whole-number factors between degrees and radians at the 10000 scale.
    /// </summary>
    public static class GlobalDefine
    {
        /// <summary>
        /// Degrees × 10000 times Deg2Rad, over 10000, give radians × 10000: π / 180 × 10000 is
        /// 174.53, rounded to 175, so angles come out about 0.3 percent large. It is a long so the
        /// product never overflows int, whatever the angle.
        /// </summary>
        public const long Deg2Rad = 175;

        /// <summary>
        /// Radians × 10000 times Rad2Deg give degrees × 10000: 180 / π is 57.30, cut to 57 so the
        /// product stays an int, which reads angles about 0.5 percent small.
        /// </summary>
        public const int Rad2Deg = 57;
    }
}
