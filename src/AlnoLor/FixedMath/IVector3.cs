namespace AlnoLor.FixedMath
{
    /// <summary>
    /// A 3D vector at the 10000 scale, with Unity's axes: y up, z forward, x right.
    /// </summary>
    public struct IVector3
    {
        public static readonly IVector3 zero = new IVector3(0, 0, 0);
        public static readonly IVector3 up = new IVector3(0, 10000, 0);
        public static readonly IVector3 forward = new IVector3(0, 0, 10000);
        public static readonly IVector3 right = new IVector3(10000, 0, 0);

        public IVector3(int ix, int iy, int iz) { x = ix; y = iy; z = iz; }
        public int x;
        public int y;
        public int z;

        public long sqrMagnitudeLong { get { return (long)x * x + (long)y * y + (long)z * z; } }

        /// <summary>
        /// The direction at length 10000. A zero vector, such as the cross product of parallel
        /// vectors, stays zero.
        /// </summary>
        public IVector3 Normalized
        {
            get
            {
                long length = IntMath.Sqrt(sqrMagnitudeLong);
                if (length == 0)
                {
                    return zero;
                }
                return new IVector3((int)(x * 10000L / length), (int)(y * 10000L / length), (int)(z * 10000L / length));
            }
        }

        public IVector3 YZero()
        {
            return new IVector3(x, 0, z);
        }

        /// <summary>
        /// The dot product; rescale divides it from the 10^8 scale of the products back to 10000.
        /// </summary>
        public static long Dot(IVector3 a, IVector3 b, bool rescale)
        {
            long dot = (long)a.x * b.x + (long)a.y * b.y + (long)a.z * b.z;
            return rescale ? dot / 10000 : dot;
        }

        /// <summary>
        /// The cross product at the 10000 scale. With Unity's axes, Cross(forward, right) is up.
        /// </summary>
        public static IVector3 Cross(IVector3 a, IVector3 b)
        {
            long cx = (long)a.y * b.z - (long)a.z * b.y;
            long cy = (long)a.z * b.x - (long)a.x * b.z;
            long cz = (long)a.x * b.y - (long)a.y * b.x;
            return new IVector3((int)(cx / 10000), (int)(cy / 10000), (int)(cz / 10000));
        }

        /// <summary>
        /// The unsigned angle between a and b, 0 to 180 degrees, as an IntFactor of degrees with
        /// the numerator in degrees × 10000. A zero vector gives 0.
        /// </summary>
        public static IntFactor AngleInt(IVector3 a, IVector3 b)
        {
            // At length 10000 the products stay in range, and the angle from the cross product's
            // length and the dot product keeps its precision near 0 and 180 degrees.
            IVector3 na = a.Normalized;
            IVector3 nb = b.Normalized;
            return IntMath.atan2Deg(IntMath.Sqrt(Cross(na, nb).sqrMagnitudeLong), Dot(na, nb, true));
        }
    }
}
