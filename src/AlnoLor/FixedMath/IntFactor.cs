namespace AlnoLor.FixedMath
{
    /// <summary>
    /// The exact fraction numerator / denominator. Denominators are positive throughout, so the
    /// sign is the numerator's.
    /// </summary>
    public struct IntFactor
    {
        public long numerator;
        public long denominator;

        public IntFactor(long n, long d) { numerator = n; denominator = d; }

        public bool IsNegative { get { return numerator < 0; } }

        /// <summary>
        /// The nearest whole number, halves away from zero.
        /// </summary>
        public int roundInt { get { return (int)RoundDivide(numerator, denominator); } }

        /// <summary>
        /// Keeps the value, rounded to the nearest step of the new denominator. The numerator is
        /// multiplied first, so numerator × newDenominator must fit a long.
        /// </summary>
        public void SetDenominator(long newDenominator)
        {
            numerator = RoundDivide(numerator * newDenominator, denominator);
            denominator = newDenominator;
        }

        private static long RoundDivide(long a, long b)
        {
            return (a < 0 ? a - b / 2 : a + b / 2) / b;
        }

        public static IntFactor operator *(IntFactor a, IntFactor b)
        {
            return new IntFactor(a.numerator * b.numerator, a.denominator * b.denominator);
        }

        public static IntFactor operator *(IntFactor a, int b)
        {
            return new IntFactor(a.numerator * b, a.denominator);
        }

        public static IntFactor operator +(IntFactor a, IntFactor b)
        {
            // Equal denominators, the usual case, are kept as they are: multiplying them would
            // overflow for products of three factors over 10000.
            if (a.denominator == b.denominator)
            {
                return new IntFactor(a.numerator + b.numerator, a.denominator);
            }
            return new IntFactor(a.numerator * b.denominator + b.numerator * a.denominator, a.denominator * b.denominator);
        }

        public static IntFactor operator -(IntFactor a, IntFactor b)
        {
            return a + -b;
        }

        public static IntFactor operator -(IntFactor a)
        {
            return new IntFactor(-a.numerator, a.denominator);
        }

        public static bool operator <(IntFactor a, int b)
        {
            return a.numerator < b * a.denominator;
        }

        public static bool operator >(IntFactor a, int b)
        {
            return a.numerator > b * a.denominator;
        }
    }
}
