namespace AlnoLor.FixedMath
{
    /// <summary>
    /// A 2D vector at the 10000 scale.
    /// </summary>
    public struct IVector2
    {
        public int x;
        public int y;

        /// <summary>
        /// The direction at length 10000; a zero vector stays zero.
        /// </summary>
        public IVector2 normalized
        {
            get
            {
                long length = IntMath.Sqrt((long)x * x + (long)y * y);
                IVector2 v = new IVector2();
                if (length != 0)
                {
                    v.x = (int)(x * 10000L / length);
                    v.y = (int)(y * 10000L / length);
                }
                return v;
            }
        }

        public static IVector2 operator -(IVector2 a, IVector2 b)
        {
            IVector2 v;
            v.x = a.x - b.x;
            v.y = a.y - b.y;
            return v;
        }

        /// <summary>
        /// The dot product at the 10000 scale, truncated toward zero.
        /// </summary>
        public static int Dot(ref IVector2 a, ref IVector2 b)
        {
            return (int)(((long)a.x * b.x + (long)a.y * b.y) / 10000);
        }
    }
}
