namespace AlnoLor.FixedMath
{
    /// <summary>
    /// Deterministic integer maths, without floating point. Inside, angles are radians × 10^8 and
    /// sines are summed as a series at the scale 10^8; results are rounded to the 10000 scale.
    /// </summary>
    public static class IntMath
    {
        private const long One = 100000000;
        private const long Pi = 314159265;
        private const long HalfPi = 157079633;

        /// <summary>
        /// The sine of numerator / denominator radians × 10000, as an IntFactor over 10000.
        /// </summary>
        public static IntFactor sin(long numerator, long denominator)
        {
            return ToFactor(Sin(numerator * 10000 / denominator));
        }

        public static IntFactor cos(long numerator, long denominator)
        {
            return ToFactor(Sin(numerator * 10000 / denominator + HalfPi));
        }

        /// <summary>
        /// The sine of an IntFactor of degrees, as an IntFactor over 10000.
        /// </summary>
        public static IntFactor sinDeg(IntFactor degrees)
        {
            return ToFactor(Sin(DegToRad(degrees)));
        }

        public static IntFactor cosDeg(IntFactor degrees)
        {
            return ToFactor(Sin(DegToRad(degrees) + HalfPi));
        }

        /// <summary>
        /// The arcsine of numerator / denominator in -π/2..π/2, as an IntFactor whose numerator is
        /// radians × 10000. A ratio beyond ±1 gives ±π/2.
        /// </summary>
        public static IntFactor asin(long numerator, long denominator)
        {
            return ToFactor(Atan2(numerator, Sqrt(denominator * denominator - numerator * numerator)));
        }

        /// <summary>
        /// The angle from the x axis to (x, y) in -π..π, as an IntFactor whose numerator is
        /// radians × 10000; (0, 0) gives 0.
        /// </summary>
        public static IntFactor atan2(long y, long x)
        {
            return ToFactor(Atan2(y, x));
        }

        /// <summary>
        /// atan2 as an IntFactor of degrees, numerator in degrees × 10000.
        /// </summary>
        internal static IntFactor atan2Deg(long y, long x)
        {
            return new IntFactor(Atan2(y, x) * 1800000 / Pi, 10000);
        }

        /// <summary>
        /// The whole square root, rounded down; zero and below give 0.
        /// </summary>
        public static int Sqrt(int a)
        {
            return (int)Sqrt((long)a);
        }

        public static long Sqrt(long a)
        {
            if (a <= 0)
            {
                return 0;
            }
            // Newton's steps fall from above onto the root and stop there.
            long root = a;
            long next = (a + 1) / 2;
            while (next < root)
            {
                root = next;
                next = (root + a / root) / 2;
            }
            return root;
        }

        public static int Abs(int a)
        {
            return a < 0 ? -a : a;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static int Clamp(int value, int min, int max)
        {
            return Min(Max(value, min), max);
        }

        /// <summary>
        /// a / b truncated toward zero, narrowed to int.
        /// </summary>
        public static int DivideLong(long a, long b)
        {
            return (int)(a / b);
        }

        /// <summary>
        /// The ratio a / b at the 10000 scale, as IntMathTools.DivideReturnInt.
        /// </summary>
        public static int DivideFast(int a, int b)
        {
            return IntMathTools.DivideReturnInt(a, b);
        }

        private static IntFactor ToFactor(long value)
        {
            IntFactor factor = new IntFactor(value, One);
            factor.SetDenominator(10000);
            return factor;
        }

        private static long DegToRad(IntFactor degrees)
        {
            return degrees.numerator * Pi / (180 * degrees.denominator);
        }

        /// <summary>
        /// The sine at the scale 10^8 of x radians × 10^8.
        /// </summary>
        private static long Sin(long x)
        {
            // Into -π..π, where the series below is within 10^-7 of the sine.
            x %= 2 * Pi;
            if (x > Pi)
            {
                x -= 2 * Pi;
            }
            else if (x < -Pi)
            {
                x += 2 * Pi;
            }
            // x - x^3/3! + ... + x^17/17! in Horner's form: k runs down the odd factorial steps.
            long x2 = x * x / One;
            long sum = One;
            for (long k = 8; k >= 1; k--)
            {
                sum = One - x2 * sum / One / (2 * k * (2 * k + 1));
            }
            return x * sum / One;
        }

        /// <summary>
        /// The angle of (x, y) in radians × 10^8. x and y stay within about 10^10 in size.
        /// </summary>
        private static long Atan2(long y, long x)
        {
            long ay = y < 0 ? -y : y;
            long ax = x < 0 ? -x : x;
            // Bisects the first-quadrant angle a with tan a = ay / ax: while sin a × ax stays
            // below cos a × ay, a is too small. (0, 0) never passes and gives 0.
            long low = 0;
            long high = HalfPi;
            while (low < high)
            {
                long mid = (low + high + 1) / 2;
                if (Sin(mid) * ax < Sin(HalfPi - mid) * ay)
                {
                    low = mid;
                }
                else
                {
                    high = mid - 1;
                }
            }
            long angle = x < 0 ? Pi - low : low;
            return y < 0 ? -angle : angle;
        }
    }
}
