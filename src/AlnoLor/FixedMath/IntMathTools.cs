/*
 * Fixed-point helpers where 10000 stands for 1.0 and angles are degrees scaled by 10000, so 90° is
 * 900000. Scalar products and quotients widen to long before rescaling, and the vector helpers
 * apply the same rule to each component. PowBaseInt splits an exponent into a whole part, done by
 * repeated Multiple, and a fractional part built from nested square roots chosen by the read-only
 * PowerDecimalParametersData table. The angle helpers wrap values into one turn, pick the shorter
 * way round, and encode a planar direction as one of 24 codes that Input2Vec turns back into a
 * vector.
 */
using System.Linq; 
using System.Collections.Generic; 
using UnityEngine;


namespace AlnoLor.FixedMath
{
    public static class IntMathTools
    {
        /// <summary>
        /// Fixed-point quotient: b1 is scaled up by 10000 in long before the division, so 3 and 4
        /// give 30000 / 4 = 7500, i.e. 0.75.
        /// </summary>
        public static int DivideReturnInt(int b1, int b2)
        {
            long temp = 10000 * (long)b1;
            return (int)(temp / b2);
        }

        /// <summary>
        /// 整数乘方运算
        /// </summary>
        /// <param name="value">底数（放大10000后的值）</param>
        /// <param name="factor">指数（万位及以上为整数次方，千位和百位为小数次方）</param>
        public static int PowBaseInt(int value, int factor)
        {
            // Zero stays zero for any exponent, and a non-positive factor returns the base
            // unchanged instead of computing a power.
            if (value == 0)
            {
                return value;
            }
            if (factor <= 0)
            {
                return value;
            }
            // Factor 25075 gives integerPower 2 and 5075 / 100 = 50, so the last two digits of the
            // factor are dropped.
            int integerPower = factor / 10000;
            int decimalPower = factor % 10000;
            decimalPower /= 100;
            // The result starts at 1.0 and is built up by multiplication, so an exponent below
            // 1/100 leaves the fractional part as 1.0.
            int result = 10000;
            if (decimalPower > 0)
            {
                // decimalPower is 1 to 99 here, and the table holds 100 entries, so the index
                // stays in range.
                PowerDecimalParameter pdp = PowerDecimalParametersData[decimalPower];
                if (pdp != null)
                {
                    if (pdp.Parameters.Count == 4)
                    {
                        // Position i of the entry flags value raised to 1/2^(i+1): a flag of 1
                        // multiplies in value square-rooted i+1 times, and any other flag skips
                        // that term, so the four positions add exponents of 1/2, 1/4, 1/8 and
                        // 1/16.
                        for (int i = 0; i < pdp.Parameters.Count; i++)
                        {
                            if (pdp.Parameters[i] == 1)
                            {
                                int dpResult = GetPowerSqrtValue(value, i + 1);
                                result = Multiple(dpResult, result);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("c.power.Count is invalid! ");
                    }
                }
                else
                {
                    Debug.LogErrorFormat("lF {0} is not in BattleFormulaParaConfig id is {0}", decimalPower);
                }
            }
            // The whole part of the exponent multiplies value in once per unit, and each step
            // truncates through Multiple.
            for (int i = 0; i < integerPower; i++)
            {
                result = Multiple(value, result);
            }
            return result;
        }

        /// <summary>
        /// 采用long计算乘法，值变大的主要原因是，中间计算的时候中间结果会变大，这个算法会避免这种开销过大的情况
        /// 本来可以实现一个更接近线性公式的结果，但是开销更大，不划算
        /// </summary>
        public static int Multiple(int b, int factor)
        {
            // The product is formed in long because two scaled ints overflow int easily: 50000 *
            // 50000 = 2.5e9. Dividing by 10000 restores the scale, so 15000 * 20000 gives 30000
            // (1.5 × 2 = 3.0). The division truncates toward zero.
            long res = (long)b * factor;
            return (int)(res / 10000);
        }

        /// <summary>
        /// Each component is scaled exactly as Multiple does it. The vector arrives as a copy of a
        /// struct, so the caller's vector is untouched.
        /// </summary>
        public static IVector3 MultipleFactor(IVector3 b, int factor)
        {
            b.x = (int)(((long)b.x * factor) / 10000);
            b.y = (int)(((long)b.y * factor) / 10000);
            b.z = (int)(((long)b.z * factor) / 10000);
            return b;
        }

        public static IVector3 RotateYawAndMultipleFactor(int yaw, IVector3 v, int factor)
        {
            // The rotation about the vertical axis comes first, and the scale is applied to the
            // rotated components afterwards.
            IVector3 res = IQuaternion.EulerYaw(yaw) * v;
            res.x = (int)(((long)res.x * factor) / 10000);
            res.y = (int)(((long)res.y * factor) / 10000);
            res.z = (int)(((long)res.z * factor) / 10000);
            return res;
        }

        /// <summary>
        /// Pow的放大计算，两个数字相乘后需要除以10000
        /// </summary>
        public static int Pow2(int b)
        {
            // The int square keeps a scale of 10000² and leaves int range once |b| exceeds 46340;
            // the long overload covers larger inputs.
            return b * b;
        }
        public static long Pow2(long b)
        {
            return b * b;
        }

        public static IntFactor AngleAxisY(IVector3 lhs, IVector3 rhs)
        {
            // The sign comes from which side of the up axis the cross product points to. Parallel
            // vectors give a zero cross product, and Sign treats that as positive.
            IntFactor angle = IVector3.AngleInt(lhs, rhs);
            IVector3 cross = IVector3.Cross(lhs, rhs).Normalized;
            int sign = Sign(IVector3.Dot(IVector3.up, cross, true));
            IntFactor angleSign = angle * sign;
            // Negating a negative result makes this return the unsigned angle; SignedAngleAxisY
            // keeps the sign instead.
            return angleSign.IsNegative ? -angleSign : angleSign;
        }
        public static IntFactor SignedAngleAxisY(IVector3 lhs, IVector3 rhs)
        {
            IntFactor angle = IVector3.AngleInt(lhs, rhs);
            IVector3 cross = IVector3.Cross(lhs, rhs).Normalized;
            int sign = Sign(IVector3.Dot(IVector3.up, cross, true));
            return angle * sign;
        }
        /// <summary>
        /// Same as SignedAngleAxisY but measured about any axis: the result is negative when
        /// lhs→rhs turns opposite to axis.
        /// </summary>
        public static IntFactor SignedAngle(IVector3 lhs, IVector3 rhs, IVector3 axis)
        {
            IntFactor angle = IVector3.AngleInt(lhs, rhs);
            IVector3 cross = IVector3.Cross(lhs, rhs).Normalized;
            int sign = Sign(IVector3.Dot(axis, cross, true));
            return angle * sign;
        }

        public static int Sign(long value)
        {
            // Zero counts as positive, so the angle helpers never multiply by zero.
            return value >= 0 ? 1 : -1;
        }

        public static IVector3 Input2Vec(int div)
        {
            // Codes below 50 mean no direction and give a zero vector; Format24DirInput returns 0
            // for zero input and 50 to 73 otherwise.
            if (div < 50)
            {
                return IVector3.zero;
            }
            div -= 50;
            // Each code step is 15° (150000), so code 56 gives a yaw of 6 × 15° = 90° applied to
            // forward.
            return FromYaw(div * 150000);
        }

        public static IVector3 FromYaw(int yaw)
        {
            IQuaternion quarternion = IQuaternion.Euler(0, yaw, 0);
            return quarternion * IVector3.forward;
        }

        public static int Format24DirInput(IVector3 input)
        {
            // Vertical input is discarded, so only the horizontal direction picks the sector;
            // input is a struct copy.
            input.y = 0;
            if (input.sqrMagnitudeLong > 0)
            {
                IVector3 normalized = input.Normalized;
                //以顺时针方向从 right 开始算
                IntFactor angle = SignedAngle(IVector3.right, normalized, IVector3.up);
                // A negative angle is wrapped by adding 360° (3600000), so -30° becomes 330°. The
                // code treats the numerator as degrees × 10000.
                angle.numerator = angle < 0 ? 360000 * 10 + angle.numerator : angle.numerator;
                					//步长为 360度 / 24 = 15度  设到区间的中间防止边界判定出问题
                long sec = 0;
                // Sector 0 covers the 15° wedge centred on right, from 352.5° to 7.5°.
                if (angle.numerator <= 75000 || angle.numerator > 3525000)
                {
                    sec = 0; 					//右
                }
                else
                {
                    // Sector k covers the wedge centred on k × 15°: 30° (300000) gives (300000 −
                    // 75000) / 150000 + 1 = 2, so the method returns 52.
                    sec = (angle.numerator - 75000) / 150000 + 1; 					//右下开始，顺时针
                }

                return (int)(sec + 50);
            }

            return 0;
        }

        /// <summary>
        /// 获得一个具体正方向某个向量的单位角度
        /// </summary>
        public static IntFactor Yaw(IVector3 vec)
        {
            // The vertical component is zeroed before the angle is measured, so the result is a
            // signed yaw about up relative to forward.
            return SignedAngle(IVector3.forward, vec.YZero().Normalized, IVector3.up);
        }

        public static int MoveTowardsAngle(int cur, int target, int curDelta)
        {
            int targetAngle = ClampAngle0To360(target);
            int currentAngle = ClampAngle0To360(cur);
            int angleDeltaInt = targetAngle - currentAngle;
            // Differences under 0.1° (1000) snap straight to the raw target, which is not wrapped
            // into [0°, 360°).
            if (IntMath.Abs(angleDeltaInt) < 1000)
            {
                return target;
            }
            // The wrapped delta lies in [0°, 360°), and anything past 180° is then turned into a
            // negative delta so the step takes the shorter way round.
            angleDeltaInt = ClampAngle0To360(angleDeltaInt);
            int maxValue = ClampAngle0To360((int)curDelta);
            if (angleDeltaInt > 360 * 5000)
            {
                angleDeltaInt -= (360 * 10000);
            }
            if (angleDeltaInt > 0)
            {
                // The step is limited to curDelta, and the sum is not wrapped again. For example,
                // cur 358° and target 2° give a delta of 4°, so the result is 362° (3620000).
                return currentAngle + IntMath.Min(angleDeltaInt, maxValue);
            }
            return currentAngle - IntMath.Min(IntMath.Abs(angleDeltaInt), maxValue);
        }

        public static int ClampAngle0To360(int angle)
        {
            int angleLong = angle;
            // Integer division truncates toward zero, so -10° (-100000) leaves res = -100000, and
            // adding 360° gives 350°. 730° gives times = 2 and res = 10°.
            int times = angleLong / (360 * 10000);
            int res = angle - times * 360 * 10000;
            if (res < 0)
            {
                res += (360 * 10000);
            }
            return res;
        }

        public static IVector3 ScaleV3(IVector3 v, IVector3 f)
        {
            // The components are multiplied pairwise, so f acts as a per-axis scale where 10000
            // keeps the component unchanged.
            v.x = IntMathTools.Multiple(v.x, f.x);
            v.y = IntMathTools.Multiple(v.y, f.y);
            v.z = IntMathTools.Multiple(v.z, f.z);
            return v;
        }

        public static int Lerp(long src, long dest, long nom, long den)
        {
            // src + (dest − src) · nom / den is computed with a single division at the end to
            // avoid rounding twice. For example, 0 to 100 with 1/4 gives (0 + 100) / 4 = 25.
            return IntMath.DivideLong(src * den + (dest - src) * nom, den);
        }

        public static IVector3 Lerp(IVector3 from, IVector3 to, int nom, int den)
        {
            // nom is capped at den, so the result never passes to. A negative nom is not clamped.
            if (nom > den)
            {
                nom = den;
            }
            IVector3 ivecRet;
            ivecRet.x = Lerp(from.x, to.x, nom, den);
            ivecRet.y = Lerp(from.y, to.y, nom, den);
            ivecRet.z = Lerp(from.z, to.z, nom, den);
            return ivecRet;
        }

        public static IVector3 Lerp(IVector3 from, IVector3 to, long nom, int den)
        {
            if (nom > den)
            {
                nom = den;
            }
            IVector3 ivecRet;
            ivecRet.x = Lerp(from.x, to.x, nom, den);
            ivecRet.y = Lerp(from.y, to.y, nom, den);
            ivecRet.z = Lerp(from.z, to.z, nom, den);
            return ivecRet;
        }

        public static IVector3 Lerp(IVector3 from, IVector3 to, long nom, long den)
        {
            if (nom > den)
            {
                nom = den;
            }
            IVector3 ivecRet;
            ivecRet.x = Lerp(from.x, to.x, nom, den);
            ivecRet.y = Lerp(from.y, to.y, nom, den);
            ivecRet.z = Lerp(from.z, to.z, nom, den);
            return ivecRet;
        }

        public static int GetOneMinusRate(int value)
        {
            // Returns 1.0 minus a rate, kept within 0 to 1.0: 2500 gives 7500, and 12000 gives 0.
            return IntMath.Clamp(10000 - value, 0, 10000);
        }

        /// <summary>
        /// 计算两个角度的插值角度距离（-180度,180度，放大10000）
        /// </summary>
        public static int GetDeltaYaw(int src, int dst)
        {
            int value = 0;
            // The signed difference is wrapped to the shorter way round when it exceeds 180°, then
            // negated so the result is the turn from src to dst.
            int res = src - dst;
            int absRes = IntMath.Abs(res);
            // For example, src 10° and dst 350° give res = −340°, which is over 180°, so absRes
            // becomes 20°. It stays positive because res < 0, and the final negation returns −20°.
            if (absRes > 360 * 5000)
            {
                absRes = 360 * 10000 - absRes;
                if (res > 0)
                {
                    absRes *= -1;
                }
                value = absRes;
            }
            else
            {
                value = res;
            }
            value *= -1;
            return value;
        }

        public static bool IsInEllipse(IVector3 pos2Center, int a, int b)
        {
            // A zero semi-axis would mean dividing by zero, so it is treated as outside.
            if (a == 0 || b == 0)
            {
                return false;
            }
            int radiusX = IntMath.DivideFast(pos2Center.x, a);
            int radiusZ = IntMath.DivideFast(pos2Center.z, b);
            // The quotients are compared as values scaled by 10000, so this tests (x/a)² + (z/b)²
            // ≤ 1 with the boundary counted inside. y is ignored.
            return (long)radiusX * radiusX + (long)radiusZ * radiusZ <= 10000 * 10000;
        }
        /// <summary>
        /// Holds 100 entries indexed by the hundredths of the exponent, 0 to 99. Each entry holds
        /// four flags read by PowBaseInt, and index 0 is never read because decimalPower must be
        /// positive.
        /// </summary>
        private static List<PowerDecimalParameter> PowerDecimalParametersData = new List<PowerDecimalParameter>()
{
    new PowerDecimalParameter( 2, 2, 2, 2) , new PowerDecimalParameter( 2, 2, 2, 2) , new PowerDecimalParameter( 2, 2, 2, 2) , new PowerDecimalParameter( 2, 2, 2, 2) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , new PowerDecimalParameter( 2, 2, 2, 1) , 
    new PowerDecimalParameter( 2, 2, 1, 2) , new PowerDecimalParameter( 2, 2, 1, 2) , new PowerDecimalParameter( 2, 2, 1, 2) , new PowerDecimalParameter( 2, 2, 1, 2) , new PowerDecimalParameter( 2, 2, 1, 2) , new PowerDecimalParameter( 2, 2, 1, 2) , new PowerDecimalParameter( 2, 2, 1, 1) , new PowerDecimalParameter( 2, 2, 1, 1) , new PowerDecimalParameter( 2, 2, 1, 1) , new PowerDecimalParameter( 2, 2, 1, 1) , new PowerDecimalParameter( 2, 2, 1, 1) , new PowerDecimalParameter( 2, 2, 1, 1) , 
    new PowerDecimalParameter( 2, 1, 2, 2) , new PowerDecimalParameter( 2, 1, 2, 2) , new PowerDecimalParameter( 2, 1, 2, 2) , new PowerDecimalParameter( 2, 1, 2, 2) , new PowerDecimalParameter( 2, 1, 2, 2) , new PowerDecimalParameter( 2, 1, 2, 2) , new PowerDecimalParameter( 2, 1, 2, 1) , new PowerDecimalParameter( 2, 1, 2, 1) , new PowerDecimalParameter( 2, 1, 2, 1) , new PowerDecimalParameter( 2, 1, 2, 1) , new PowerDecimalParameter( 2, 1, 2, 1) , new PowerDecimalParameter( 2, 1, 2, 1) , 
    new PowerDecimalParameter( 2, 1, 1, 2) , new PowerDecimalParameter( 2, 1, 1, 2) , new PowerDecimalParameter( 2, 1, 1, 2) , new PowerDecimalParameter( 2, 1, 1, 2) , new PowerDecimalParameter( 2, 1, 1, 2) , new PowerDecimalParameter( 2, 1, 1, 2) , new PowerDecimalParameter( 2, 1, 1, 1) , new PowerDecimalParameter( 2, 1, 1, 1) , new PowerDecimalParameter( 2, 1, 1, 1) , new PowerDecimalParameter( 2, 1, 1, 1) , new PowerDecimalParameter( 2, 1, 1, 1) , new PowerDecimalParameter( 2, 1, 1, 1) , new PowerDecimalParameter( 2, 1, 1, 1) ,  
    new PowerDecimalParameter( 1, 2, 2, 2) , new PowerDecimalParameter( 1, 2, 2, 2) , new PowerDecimalParameter( 1, 2, 2, 2) , new PowerDecimalParameter( 1, 2, 2, 2) , new PowerDecimalParameter( 1, 2, 2, 2) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , new PowerDecimalParameter( 1, 2, 2, 1) , 
    new PowerDecimalParameter( 1, 2, 1, 2) , new PowerDecimalParameter( 1, 2, 1, 2) , new PowerDecimalParameter( 1, 2, 1, 2) , new PowerDecimalParameter( 1, 2, 1, 2) , new PowerDecimalParameter( 1, 2, 1, 2) , new PowerDecimalParameter( 1, 2, 1, 2) , new PowerDecimalParameter( 1, 2, 1, 1) , new PowerDecimalParameter( 1, 2, 1, 1) , new PowerDecimalParameter( 1, 2, 1, 1) , new PowerDecimalParameter( 1, 2, 1, 1) , new PowerDecimalParameter( 1, 2, 1, 1) , new PowerDecimalParameter( 1, 2, 1, 1) , new PowerDecimalParameter( 1, 2, 1, 1) ,  
    new PowerDecimalParameter( 1, 1, 2, 2) , new PowerDecimalParameter( 1, 1, 2, 2) , new PowerDecimalParameter( 1, 1, 2, 2) , new PowerDecimalParameter( 1, 1, 2, 2) , new PowerDecimalParameter( 1, 1, 2, 2) , new PowerDecimalParameter( 1, 1, 2, 1) , new PowerDecimalParameter( 1, 1, 2, 1) , new PowerDecimalParameter( 1, 1, 2, 1) , new PowerDecimalParameter( 1, 1, 2, 1) , new PowerDecimalParameter( 1, 1, 2, 1) , new PowerDecimalParameter( 1, 1, 2, 1) , new PowerDecimalParameter( 1, 1, 2, 1) , 
    new PowerDecimalParameter( 1, 1, 1, 2) , new PowerDecimalParameter( 1, 1, 1, 2) , new PowerDecimalParameter( 1, 1, 1, 2) , new PowerDecimalParameter( 1, 1, 1, 2) , new PowerDecimalParameter( 1, 1, 1, 2) , new PowerDecimalParameter( 1, 1, 1, 2) , new PowerDecimalParameter( 1, 1, 1, 1) , new PowerDecimalParameter( 1, 1, 1, 1) , new PowerDecimalParameter( 1, 1, 1, 1) , new PowerDecimalParameter( 1, 1, 1, 1) , new PowerDecimalParameter( 1, 1, 1, 1) , new PowerDecimalParameter( 1, 1, 1, 1) , new PowerDecimalParameter( 1, 1, 1, 1) ,   
};


        public class PowerDecimalParameter
        {
            private List<int> _parameters;
            public PowerDecimalParameter(params int[] ps)
            {
                // The params array is copied into a list. PowBaseInt only uses entries with
                // exactly four values.
                _parameters = ps.ToList();
            }
            public List<int> Parameters { get { return _parameters; } }
        }

        private static int GetPowerSqrtValue(int value, int times)
        {
            int basic = 10000;
            // Zero roots means the term is 1.0.
            if (times == 0)
            {
                return basic;
            }
            int powerValue = value;
            for (int i = 0; i < times; i++)
            {
                // The square root of a value scaled by 10000 carries a scale of only 100, so
                // multiplying by 100 restores it: 40000 (4.0) gives 200 × 100 = 20000 (2.0).
                powerValue = IntMath.Sqrt(powerValue) * 100;
            }

            return powerValue;
        }

    }
}
