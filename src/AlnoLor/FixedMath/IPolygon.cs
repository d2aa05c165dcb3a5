/*
 * Keeps a polygon's local-space points and, through CalcRealPos, their world positions, rotated by
 * an angle built from yaw and offset by position, then tests two polygons for overlap by
 * separating axes. The collision test reads only the world points, so CalcRealPos must run on both
 * polygons after any change to yaw or position and before CheckIPolygonCollide. Every edge normal
 * of both polygons is tried as an axis. The first axis with no overlap ends the test, and
 * otherwise the axis with the smallest overlap is handed back as the reaction normal.
 */
using System;
using UnityEngine;

namespace AlnoLor.FixedMath
{
    public class IPolygon
    {
        public IVector2 position;
        /// <summary>
        /// Keeps the given array as the local shape and allocates a world array of the same length,
        /// which holds no real positions until CalcRealPos runs.
        /// </summary>
        public IPolygon(params IVector2[] points)
        {
            _points = points;
            this.points = new IVector2[_points.Length];
            this.yaw = 0;
        }

        public IVector2[] points { get; private set; }
        public int yaw;
        private readonly IVector2[] _points;

        public void CalcRealPos()
        {
            IntFactor angle = new IntFactor(-this.yaw, 10000);
            IntFactor cos = IntMath.cosDeg(angle);
            IntFactor sin = IntMath.sinDeg(angle);
            for (int i = 0; i < _points.Length; i++)
            {
                // Rotates with x' = cos·x − sin·y and y' = sin·x + cos·y, rounds, then adds
                // position; with cos 0 and sin 1, local (10,0) becomes (0,10) before the offset.
                points[i].x = (cos * _points[i].x - sin * _points[i].y).roundInt + position.x;
                points[i].y = (sin * _points[i].x + cos * _points[i].y).roundInt + position.y;
            }
        }

        /// <summary>
        /// 计算两个多边形是否冲突
        /// </summary>
        /// <param name="p1">多边形1</param>
        /// <param name="p2">多边形2</param>
        /// <param name="reactNormal">碰撞反弹轴</param>
        /// <returns>
        /// 相撞为true
        /// 不相撞为false
        /// </returns>
        public static bool CheckIPolygonCollide(IPolygon p1, IPolygon p2, ref IVector2 reactNormal)
        {
            // Starting at Int32.MaxValue makes the first overlapping axis always become the
            // current best.
            var minDis = Int32.MaxValue;
            foreach (var p in new[] { p1, p2 })
            {
                var pArray = p.points;
                for (var i = 0; i < pArray.Length; i++)
                {
                    // Projects both polygons onto the normal of the edge from point i to the next
                    // point, the closing edge from the last point back to the first included.
                    var edge = pArray[i] - pArray[(i + 1) % pArray.Length];
                    var normal = new IVector2 { x = -edge.y, y = edge.x }.normalized;
                    int dis = _CheckCollide(ref normal, p1, p2);
                    // A zero overlap covers both separated intervals and intervals that only
                    // touch, so touching polygons count as not colliding. reactNormal may already
                    // hold a normal from an earlier axis when false is returned.
                    if (dis == 0)
                    {
                        return false;
                    }
                    if (IntMath.Abs(dis) < minDis)
                    {
                        minDis = dis;
                        reactNormal = normal;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Projects every point of each polygon onto the axis by dot product and keeps each
        /// polygon's min and max. Both polygons need at least one point because index 0 seeds the
        /// range.
        /// </summary>
        private static int _CheckCollide(ref IVector2 normal, IPolygon p1, IPolygon p2)
        {
            var min1 = IVector2.Dot(ref p1.points[0], ref normal);
            var max1 = IVector2.Dot(ref p1.points[0], ref normal);
            for (var i = 1; i < p1.points.Length; i++)
            {
                var dotValue = IVector2.Dot(ref p1.points[i], ref normal);
                if (dotValue < min1)
                {
                    min1 = dotValue;
                    // Skipping the max check is sound because a value below the running min cannot
                    // exceed the running max.
                    continue;
                }
                if (dotValue > max1)
                {
                    max1 = dotValue;
                }
            }
            var min2 = IVector2.Dot(ref p2.points[0], ref normal);
            var max2 = IVector2.Dot(ref p2.points[0], ref normal);
            for (var i = 1; i < p2.points.Length; i++)
            {
                var dotValue = IVector2.Dot(ref p2.points[i], ref normal);
                if (dotValue < min2)
                {
                    min2 = dotValue;
                    continue;
                }
                if (dotValue > max2)
                {
                    max2 = dotValue;
                }
            }
            return _IsOverlap(ref min1, ref max1, ref min2, ref max2);
        }
        /// <summary>
        /// 判断数轴上两个区间，是否有重叠，返回重叠区间值
        /// </summary>
        private static int _IsOverlap(ref int min1, ref int max1, ref int min2, ref int max2)
        {
            // For [0,5] and [3,8] the result is min(5,8) − max(0,3) = 2. For [0,5] and [5,8] it is
            // 0, the same as for a gap.
            if (min1 > max2)
            {
                return 0;
            }
            if (max1 < min2)
            {
                return 0;
            }
            return IntMath.Min(max1, max2) - IntMath.Max(min1, min2);
        }
    }
}
