/*
 * Checks the fixed-point math library, where 10000 stands for 1 and angles are counted in
 * ten-thousandths of a degree, so 900000 is 90 degrees. The cases cover quaternion turns and Euler
 * angles, integer multiplication, division, powers and interpolation, angle wrapping, direction
 * sectors, ellipse and polygon overlap, and conversion to and from Unity's float types. Most
 * results are compared with Near, which allows a tolerance that counts as inside at both ends,
 * because the library's trigonometry is approximate.
 */
using System;
using AlnoLor.FixedMath;
using UnityEngine;
using Xunit;

namespace MainGame.Tests
{
    public class FixedMathTests
    {
        static void Near(long expected, long actual, long tolerance)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        /// <summary>
        /// Compares all three components of a vector, each with the same tolerance.
        /// </summary>
        static void Near(int x, int y, int z, IVector3 actual, int tolerance)
        {
            Near(x, actual.x, tolerance);
            Near(y, actual.y, tolerance);
            Near(z, actual.z, tolerance);
        }

        /// <summary>
        /// A 2 by 2 square (corners at plus and minus 10000) placed at (x, y) and turned by yaw;
        /// CalcRealPos is called after position and yaw are set, because the collision check works
        /// on the corners it computes.
        /// </summary>
        static IPolygon Square(int x, int yaw, int y = 0)
        {
            var square = new IPolygon(new IVector2 { x = -10000, y = -10000 }, new IVector2 { x = 10000, y = -10000 },
                new IVector2 { x = 10000, y = 10000 }, new IVector2 { x = -10000, y = 10000 });
            square.position = new IVector2 { x = x, y = y };
            square.yaw = yaw;
            square.CalcRealPos();
            return square;
        }

        // Deg2Rad is a whole 175 for 174.53, so turns come out about 0.3 percent large.
        [Theory]
        [InlineData(0, 900000, 0, 10000, 0, 0)]
        [InlineData(0, -900000, 0, -10000, 0, 0)]
        [InlineData(0, 1800000, 0, 0, 0, -10000)]
        [InlineData(900000, 0, 0, 0, -10000, 0)]
        [InlineData(0, 0, 900000, 0, 0, 10000)]
        [InlineData(900000, 900000, 0, 0, -10000, 0)]
        [InlineData(0, 900000, 900000, 10000, 0, 0)]
        public void EulerTurnsForwardAsUnityDoes(int x, int y, int z, int ex, int ey, int ez)
        {
            // Forward is (0, 0, 10000); 90 degrees of yaw turns it to +x and 90 degrees of pitch
            // turns it down to -y, within a tolerance of 100, that is 1 percent.
            Near(ex, ey, ez, IQuaternion.Euler(x, y, z) * IVector3.forward, 100);
            if (x == 0 && z == 0)
            {
                // EulerYaw is checked only where pitch and roll are both zero, since it takes yaw
                // alone.
                Near(ex, ey, ez, IQuaternion.EulerYaw(y) * IVector3.forward, 100);
            }
        }

        [Fact]
        public void ProductTurnsByTheRightFactorFirst()
        {
            IQuaternion pitch = IQuaternion.Euler(900000, 0, 0);
            IQuaternion yaw = IQuaternion.EulerYaw(900000);
            // The right factor is applied first: yaw turns forward to +x, and pitch about x then
            // leaves it there.
            Near(10000, 0, 0, pitch * yaw * IVector3.forward, 100);
            // Here pitch first turns forward down to -y, and yaw about y leaves it there.
            Near(0, -10000, 0, yaw * pitch * IVector3.forward, 100);
            // Two quarter turns of yaw give half a turn, pointing forward backwards.
            Near(0, 0, -10000, yaw * yaw * IVector3.forward, 100);
            Assert.True(IQuaternion.Euler(0, 0, 0) == IQuaternion.identity);
            Assert.True(pitch * IQuaternion.identity == pitch);
        }

        // With Deg2Rad 0.3 percent large and Rad2Deg (57 for 57.30) 0.5 percent small, within 1.5 degrees.
        [Theory]
        [InlineData(0, 900000, 0, 0, 900000)]
        [InlineData(0, 2000000, 0, 0, -1600000)]
        [InlineData(300000, 0, 0, 300000, 0)]
        [InlineData(150000, -400000, 250000, 150000, -400000)]
        public void EulerAnglesGiveBackPitchYawAndRoll(int pitch, int yaw, int roll, int ex, int ey)
        {
            // The tolerance of 15000 is 1.5 degrees; yaw of 200 degrees comes back as -160, so yaw
            // is given back in the range from -180 to 180.
            IVector3 angles = IQuaternion.Euler(pitch, yaw, roll).EulerAngles();
            Near(ex, angles.x, 15000);
            Near(ey, angles.y, 15000);
            // A zero roll must come back almost exactly zero; other rolls get the same 1.5 degrees
            // as the rest.
            Near(roll, angles.z, roll == 0 ? 100 : 15000);
        }

        // A fraction reads its row of the table (.00 to .99), a sum of sixteenths near it: .24 is
        // 1/4, giving 4^.25 = 1.4142, and .99 is 15/16, giving 4^.9375 = 3.668.
        [Theory]
        [InlineData(40000, 20000, 160000)]
        [InlineData(40000, 5000, 20000)]
        [InlineData(160000, 7500, 80000)]
        [InlineData(40000, 2400, 14142)]
        [InlineData(40000, 9900, 36680)]
        [InlineData(40000, 50, 10000)]
        [InlineData(40000, 0, 40000)]
        [InlineData(0, 5000, 0)]
        public void PowBaseIntRaisesToWholeAndFractionalPowers(int value, int factor, int expected)
        {
            // Both value and power carry the 10000 scale: 4^2 = 16, 4^0.5 = 2 and 16^0.75 = 8. The
            // tolerance is 3 percent of the expected value, so the expected 0 must come out exact.
            Near(expected, IntMathTools.PowBaseInt(value, factor), expected * 3 / 100);
        }

        [Fact]
        public void MultipleAndDivideKeepTheScaleAndTruncateTowardZero()
        {
            // The product is divided by 10000: 15000 * 20000 / 10000 = 30000.
            Assert.Equal(30000, IntMathTools.Multiple(15000, 20000));
            Assert.Equal(-22500, IntMathTools.Multiple(-15000, 15000));
            // -3 * 3333 = -9999, and dividing by 10000 truncates toward zero to 0 rather than
            // flooring to -1.
            Assert.Equal(0, IntMathTools.Multiple(-3, 3333));
            // The numerator is scaled by 10000 before dividing: 3 * 10000 / 4 = 7500.
            Assert.Equal(7500, IntMathTools.DivideReturnInt(3, 4));
            Assert.Equal(75000, IntMathTools.DivideReturnInt(300000, 40000));
            // -10000 / 3 truncates toward zero to -3333.
            Assert.Equal(-3333, IntMathTools.DivideReturnInt(-1, 3));
            // Integer division by zero throws rather than giving a special value.
            Assert.Throws<DivideByZeroException>(() => IntMathTools.DivideReturnInt(1, 0));
        }

        [Theory]
        [InlineData(0, 0, 10000)]
        [InlineData(900000, 10000, 0)]
        [InlineData(-900000, -10000, 0)]
        [InlineData(1800000, 0, -10000)]
        [InlineData(450000, 7071, 7071)]
        public void FromYawAndYawTurnBetweenAnglesAndDirections(int yaw, int x, int z)
        {
            // Yaw 0 points along +z and 90 degrees along +x; 45 degrees gives 7071 on each axis,
            // which is 10000 times sin 45.
            Near(x, 0, z, IntMathTools.FromYaw(yaw), 100);
            // The y of 5000 is ignored, and Yaw gives the angle back within 100, a hundredth of a
            // degree.
            Near(yaw, IntMathTools.Yaw(new IVector3(x, 5000, z)).numerator, 100);
        }

        // Sectors of 15 degrees run clockwise from right (50), seen from above.
        [Theory]
        [InlineData(0, 0, 0, 0)]
        [InlineData(0, 10000, 0, 0)]
        [InlineData(10000, 0, 0, 50)]
        [InlineData(0, 0, -10000, 56)]
        [InlineData(-10000, 0, 0, 62)]
        [InlineData(0, 0, 10000, 68)]
        [InlineData(9925, 0, -1219, 50)]
        [InlineData(9903, 0, -1392, 51)]
        [InlineData(9848, 0, -1736, 51)]
        [InlineData(9903, 0, 1392, 73)]
        [InlineData(9925, 0, 1219, 50)]
        public void Format24DirInputSortsDirectionsIntoSectors(int x, int y, int z, int expected)
        {
            // A zero vector and a straight-up vector have no horizontal part and both give 0.
            // Sector 50 is centred on +x: the vectors at about 7 degrees either side still give
            // 50, while those at 8 and 10 degrees below give 51 and the one at 8 degrees above
            // gives 73.
            Assert.Equal(expected, IntMathTools.Format24DirInput(new IVector3(x, y, z)));
        }

        [Theory]
        [InlineData(3500000, 100000, 50000, 3550000)]
        [InlineData(100000, 3500000, 50000, 50000)]
        [InlineData(-100000, 100000, 50000, 3550000)]
        [InlineData(3500000, 100000, 300000, 3700000)]
        [InlineData(100000, 100500, 50000, 100500)]
        public void MoveTowardsAngleTurnsTheShortWayAcrossZero(int cur, int target, int delta, int expected)
        {
            // The short way from 350 to 10 degrees crosses zero, so a step of 5 lands on 355; from
            // -10 the result is also given as 355 in 0 to 360. A gap of 0.05 degrees smaller than
            // the step lands exactly on the target.
            Assert.Equal(expected, IntMathTools.MoveTowardsAngle(cur, target, delta));
        }

        [Theory]
        [InlineData(-100000, 3500000)]
        [InlineData(3700000, 100000)]
        [InlineData(3600000, 0)]
        [InlineData(-7300000, 3500000)]
        public void ClampAngle0To360WrapsBothWays(int angle, int expected)
        {
            // Wrapping takes as many turns as needed: -730 degrees gives 350, and 360 itself gives
            // 0.
            Assert.Equal(expected, IntMathTools.ClampAngle0To360(angle));
        }

        [Theory]
        [InlineData(3500000, 100000, 200000)]
        [InlineData(100000, 3500000, -200000)]
        [InlineData(100000, 300000, 200000)]
        [InlineData(300000, 100000, -200000)]
        public void GetDeltaYawTakesTheShortWay(int src, int dst, int expected)
        {
            // The signed short way from src to dst: from 350 to 10 degrees is +20, and the reverse
            // is -20.
            Assert.Equal(expected, IntMathTools.GetDeltaYaw(src, dst));
        }

        [Fact]
        public void LerpDividesOnceAndClampsOnlyAbove()
        {
            // 0 towards 10000 by 1 / 4 gives 2500.
            Assert.Equal(2500, IntMathTools.Lerp(0, 10000, 1, 4));
            // Gives 6666, which matches one division of 20000 by 3; adding -3333 to 10000 would
            // give 6667.
            Assert.Equal(6666, IntMathTools.Lerp(10000, 0, 1, 3));
            var to = new IVector3(10000, 20000, -4000);
            // A fraction of 5 / 4 past the end is held at the target.
            Near(10000, 20000, -4000, IntMathTools.Lerp(IVector3.zero, to, 5, 4), 0);
            // A fraction of -1 / 4 is not clamped and runs back past the start, to a quarter of to
            // with its sign flipped.
            Near(-2500, -5000, 1000, IntMathTools.Lerp(IVector3.zero, to, -1, 4), 0);
        }

        [Theory]
        [InlineData(15000, 0, 0, 20000, 10000, true)]
        [InlineData(0, 0, 15000, 20000, 10000, false)]
        [InlineData(16000, 99999, 6000, 20000, 10000, true)]
        [InlineData(16000, 0, 6001, 20000, 10000, false)]
        [InlineData(0, 0, 0, 0, 10000, false)]
        public void IsInEllipseScalesByTheAxes(int x, int y, int z, int a, int b, bool expected)
        {
            // x is measured against a and z against b, while y is ignored: (16000 / 20000)^2 +
            // (6000 / 10000)^2 = 0.64 + 0.36 = 1 counts as inside, and z of 6001 falls outside. An
            // axis of 0 gives false.
            Assert.Equal(expected, IntMathTools.IsInEllipse(new IVector3(x, y, z), a, b));
        }

        // Two 2 by 2 squares, the second at (x, 0) turned by yaw: at 23000 only its corner reaches.
        [Theory]
        [InlineData(15000, 0, true)]
        [InlineData(20000, 0, false)]
        [InlineData(30000, 0, false)]
        [InlineData(23000, 0, false)]
        [InlineData(23000, 450000, true)]
        [InlineData(25000, 450000, false)]
        public void CheckIPolygonCollideFindsOverlapsAfterCalcRealPos(int x, int yaw, bool expected)
        {
            var normal = new IVector2();
            // At 20000 the squares only touch edge to edge, which does not count as a collision.
            // Turned by 45 degrees, the corner reaches 14142 from the centre, so at 23000 it comes
            // to 8858 and enters the first square, whose edge lies at 10000, while at 25000 it
            // stops at 10858.
            Assert.Equal(expected, IPolygon.CheckIPolygonCollide(Square(0, 0), Square(x, yaw), ref normal));
            if (expected && yaw == 0)
            {
                // For axis-aligned squares side by side, the normal is one unit along x, in either
                // direction.
                Assert.Equal(10000, Math.Abs(normal.x));
                Assert.Equal(0, normal.y);
            }
        }

        // A right triangle and a square at (xy, xy): beyond the hypotenuse only the closing edge's
        // normal separates them.
        [Theory]
        [InlineData(25000, false)]
        [InlineData(15000, true)]
        public void CheckIPolygonCollideProjectsOnEveryEdgeNormal(int xy, bool expected)
        {
            // A right triangle with legs of 2 along x and y; CalcRealPos is called even though it
            // is neither moved nor turned.
            var triangle = new IPolygon(new IVector2(), new IVector2 { x = 20000 }, new IVector2 { y = 20000 });
            triangle.CalcRealPos();
            var normal = new IVector2();
            // At 15000 the square's nearest corner is (0.5, 0.5), where x + y = 1 is below the
            // hypotenuse's 2; at 25000 the corner (1.5, 1.5) gives 3, past it.
            Assert.Equal(expected, IPolygon.CheckIPolygonCollide(triangle, Square(xy, 0, xy), ref normal));
        }

        [Fact]
        public void IntToViewToolsConvertBothWays()
        {
            IVector3 logic = new Vector3(1.5f, -2f, 0.25f).ToLogicPos();
            Near(15000, -20000, 2500, logic, 0);
            Assert.True(logic.ToViewVector3() == new Vector3(1.5f, -2f, 0.25f));
            // Times are truncated to ten-thousandths of a second: 1.23456 gives 12345, and
            // -0.00005 gives 0.
            Assert.Equal(12345, IntToViewTools.ToLogicTime(1.23456f));
            Assert.Equal(0, IntToViewTools.ToLogicTime(-0.00005f));
            Assert.Equal(900000, 90f.ToLogicEularY());
            Assert.Equal(90f, IntToViewTools.ToViewEularY(900000), 3);
            // An IntFactor is converted as a plain ratio of its numerator to its denominator: 3 /
            // 2 = 1.5 and -1 / 4 = -0.25.
            Assert.Equal(1.5f, new IntFactor(3, 2).ToViewTime());
            Assert.Equal(-0.25f, new IntFactor(-1, 4).ToViewEularY());
            Vector2 view = new IVector2 { x = 5000, y = -20000 }.ToViewVector2();
            Assert.Equal(new[] { 0.5f, -2f }, new[] { view.x, view.y });
            Rect rect = new IntRect { x = 10000, y = -5000, width = 20000, height = 2500 }.ToViewRect();
            Assert.Equal(new[] { 1f, -0.5f, 2f, 0.25f }, new[] { rect.x, rect.y, rect.width, rect.height });
            Quaternion q = 90f.ToLogicQuaternion().ToViewQuaternion();
            Assert.Equal(new[] { 0f, 0f }, new[] { q.x, q.z });
            // A 90 degree yaw has y and w both near sin 45 = 0.7071, within the library's
            // approximation.
            Assert.InRange(q.y, 0.703f, 0.711f);
            Assert.InRange(q.w, 0.703f, 0.711f);
            Assert.True(Vector3.Distance(IntToViewTools.FromYaw(90f), Vector3.right) < 0.01f);
        }
    }
}
