/*
 * Fixed-point quaternion rotations in which each component is an integer scaled by 10000, so 10000
 * stands for 1. Euler and EulerYaw build rotations from angles using IntMath sin and cos, and
 * EulerAngles turns a rotation back into three angles. The two * operators compose rotations or
 * rotate an IVector3. Every product of two scaled values is divided by 10000 so the result stays
 * at the same scale.
 */
namespace AlnoLor.FixedMath
{
    public struct IQuaternion
    {
        /// <summary>
        /// A w of 10000 with x, y and z at 0 is the no-rotation quaternion; multiplying a vector or
        /// another quaternion by it returns that value unchanged.
        /// </summary>
        public static readonly IQuaternion identity = new IQuaternion(0, 0, 0, 10000);

        public IQuaternion(int ix, int iy, int iz, int iw) { x = ix; y = iy; z = iz; w = iw; }
        public int x;
        public int y;
        public int z;
        public int w;

        /// <summary>
        /// Rotation about the y axis only; x and z are always 0, and the cos and sin numerators are
        /// stored directly as w and y.
        /// </summary>
        public static IQuaternion EulerYaw(int y)
        {
            // y is halved with integer division before it is multiplied, so an odd angle such as 7
            // becomes 3.
            long halfY = (y / 2 * GlobalDefine.Deg2Rad);
            var cy = IntMath.cos(halfY, 10000L);
            var sy = IntMath.sin(halfY, 10000L);
            return new IQuaternion(0, (int)sy.numerator, 0, (int)cy.numerator);
        }

        /// <summary>
        /// x 绕x轴角度
        /// y 绕y轴角度
        /// z 绕z轴角度
        /// </summary>
        public static IQuaternion Euler(int x, int y, int z)
        {
            // Each axis angle is halved and turned into a cosine and sine pair, which are the
            // half-angle inputs of the Euler-to-quaternion product below.
            long halfX = (x / 2 * GlobalDefine.Deg2Rad);
            var cx = IntMath.cos(halfX, 10000L);
            var sx = IntMath.sin(halfX, 10000L);

            long halfY = (y / 2 * GlobalDefine.Deg2Rad);
            var cy = IntMath.cos(halfY, 10000L);
            var sy = IntMath.sin(halfY, 10000L);

            long halfZ = (z / 2 * GlobalDefine.Deg2Rad);
            var cz = IntMath.cos(halfZ, 10000L);
            var sz = IntMath.sin(halfZ, 10000L);

            // SetDenominator(10000) is called on each sum before its numerator is read, so the
            // stored components use the struct's 10000 scale.
            var qx = sx * cy * cz + cx * sy * sz; qx.SetDenominator(10000);
            var qy = cx * sy * cz - sx * cy * sz; qy.SetDenominator(10000);
            var qz = cx * cy * sz - sx * sy * cz; qz.SetDenominator(10000);
            var qw = cx * cy * cz + sx * sy * sz; qw.SetDenominator(10000);

            return new IQuaternion((int)qx.numerator, (int)qy.numerator, (int)qz.numerator, (int)qw.numerator);
        }

        /// <summary>
        /// Returns the three angles as an IVector3 in the order attitude, bank, heading.
        /// </summary>
        public IVector3 EulerAngles()
        {
            // test is twice (w*x - y*z) at scale 10000. For the identity quaternion it is 0, so
            // the general branch runs.
            int test = (w * x - y * z) * 2 / 10000;
            int heading, attitude, bank;
            // Covers test at or beyond ±10000, the edge of asin's domain. Here heading is fixed at
            // 0, attitude is scaled linearly from test, and bank comes from a single atan2.
            if (IntMath.Abs(test) > 9999)
            {
                attitude = 15708 * test / 10000;
                int s1 = x * z / 10000;
                int s2 = y * w / 10000;
                int s3 = y * y / 10000;
                int s4 = z * z / 10000;
                bank = (int)IntMath.atan2(s2 - s1, 5000 - s3 - s4).numerator;
                heading = 0;
            }
            else
            {
                int m1 = x * y / 10000;
                int m2 = x * z / 10000;
                int m3 = y * w / 10000;
                int m4 = z * w / 10000;
                int pow_x = x * x / 10000;
                int pow_y = y * y / 10000;
                int pow_z = z * z / 10000;
                // asin gets test at scale 10000, and each atan2 gets products that were already
                // divided back to scale 10000.
                attitude = (int)IntMath.asin(test, 10000).numerator;
                bank = (int)IntMath.atan2((m2 + m3), 5000 - pow_x - pow_y).numerator;
                heading = (int)IntMath.atan2((m1 + m4), 5000 - pow_x - pow_z).numerator;
            }
            // Both branches leave the angles unconverted, so Rad2Deg is applied once here.
            attitude = attitude * GlobalDefine.Rad2Deg;
            bank = bank * GlobalDefine.Rad2Deg;
            heading = heading * GlobalDefine.Rad2Deg;
            return new IVector3(attitude, bank, heading);
        }

        public override string ToString()
        {
            return string.Format("IQuaternion({0},{1},{2},{3})", x.ToString(), y.ToString(), z.ToString(), w.ToString());
        }


        /// <summary>
        /// Rotates v by expanding r into a 3x3 rotation matrix from doubled components, with each
        /// entry divided back to scale 10000. With the identity every product is 0, so x = 10000 *
        /// v.x / 10000 = v.x.
        /// </summary>
        public static IVector3 operator *(IQuaternion r, IVector3 v)
        {
            long sqx = r.x + r.x;
            long sqy = r.y + r.y;
            long sqz = r.z + r.z;
            long sqx2 = r.x * sqx / 10000;
            long sqy2 = r.y * sqy / 10000;
            long sqz2 = r.z * sqz / 10000;
            long xy = r.x * sqy / 10000;
            long xz = r.x * sqz / 10000;
            long yz = r.y * sqz / 10000;
            long wx = r.w * sqx / 10000;
            long wy = r.w * sqy / 10000;
            long wz = r.w * sqz / 10000;
            // Each row sum is divided by 10000 once more, so the result keeps v's own scale.
            var x = ((10000L - (sqy2 + sqz2)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z) / 10000;
            var y = ((xy + wz) * v.x + (10000L - (sqx2 + sqz2)) * v.y + (yz - wx) * v.z) / 10000;
            var z = ((xz - wy) * v.x + (yz + wx) * v.y + (10000L - (sqx2 + sqy2)) * v.z) / 10000;
            return new IVector3((int)x, (int)y, (int)z);
        }

        /// <summary>
        /// Hamilton product, with each component rescaled by 10000. With r1 as the identity, sqw =
        /// 10000 * r2.w / 10000 = r2.w, and x, y and z follow the same way. In general r1 * r2
        /// differs from r2 * r1.
        /// </summary>
        public static IQuaternion operator *(IQuaternion r1, IQuaternion r2)
        {
            long sqw = (r1.w * r2.w - r1.x * r2.x - r1.y * r2.y - r1.z * r2.z) / 10000;
            long sqx = (r1.w * r2.x + r1.x * r2.w + r1.y * r2.z - r1.z * r2.y) / 10000;
            long sqy = (r1.w * r2.y + r1.y * r2.w + r1.z * r2.x - r1.x * r2.z) / 10000;
            long sqz = (r1.w * r2.z + r1.z * r2.w + r1.x * r2.y - r1.y * r2.x) / 10000;
            return new IQuaternion((int)sqx, (int)sqy, (int)sqz, (int)sqw);
        }

        /// <summary>
        /// Exact componentwise comparison, so q and -q compare unequal even though they describe
        /// the same rotation.
        /// </summary>
        public static bool operator ==(IQuaternion r1, IQuaternion r2)
        {
            return r1.x == r2.x && r1.y == r2.y && r1.z == r2.z && r1.w == r2.w;
        }

        public static bool operator !=(IQuaternion r1, IQuaternion r2)
        {
            return !(r1 == r2);
        }
    }
}
