/*
 * Maps a lap fraction to a world position on a closed track of straights and circular turns built
 * around six turn points. Init must succeed first: it stores the points and radius and precomputes
 * ten cumulative boundary fractions from the segment lengths. GetPostionByPercent then finds the
 * segment whose range holds the fraction and interpolates along that straight or arc, shifting the
 * radius for the chosen lane.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MainGame
{
    class ModelRoad
    {
        /// <summary>
        /// Ascending lap fraction at the end of each of the first ten segments; the last segment
        /// runs from entry 9 up to 1.
        /// </summary>
        private float[] _checkPoints;
        private Vector3[] _turnPoints;
        private Vector3 _startPoint;
        private float _roadR;
        private float _innerWidth;

        public ModelRoad()
        {
        }

        public void Init(List<Vector3> turnPoints, float roadWidth, float innerWidth)
        {
            // On null or any count but six the error is logged and the fields stay unset, so no
            // position query may follow.
            if (null == turnPoints || turnPoints.Count != 6)
            {
                Debug.LogError("ModelRoad初始化参数错误");
                return;
            }

            _turnPoints = turnPoints.ToArray();
            _roadR = roadWidth;
            _innerWidth = innerWidth;
            _startPoint = (turnPoints[5] + turnPoints[0]) / 2;
            // Holds 2πR, the length of one full turn; the quarter and half arcs below add up to
            // two such turns.
            float r = Mathf.PI * roadWidth * 2;
            // Straight lengths: the start straight along x, the side straights along z (counted
            // twice) and the far straight between points 2 and 3.
            float eachLineX = turnPoints[0].x - turnPoints[5].x;
            float eachLineZ = turnPoints[1].z - turnPoints[0].z;
            float eachLineY = turnPoints[2].x - turnPoints[3].x;
            // With R 1 (so r ≈ 6.283), X 10, Z 4 and Y 6, the lap is 2·6.283 + 10 + 2·4 + 6 ≈
            // 36.57.
            float totalLength = r * 2 + eachLineX + eachLineZ * 2 + eachLineY;

            _checkPoints = new float[10];
            int cacheIndex = 0;
            float cacheLength = 0;
            // Lengths in driving order: half the start straight, quarter, side, half, quarter, far
            // straight, quarter, half, side, quarter. In the example entry 0 is 5/36.57 ≈ 0.137.
            _AddCheckPoint(ref cacheIndex, ref cacheLength, eachLineX / 2, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, r / 4, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, eachLineZ, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, r / 2, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, r / 4, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, eachLineY, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, r / 4, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, r / 2, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, eachLineZ, totalLength);
            _AddCheckPoint(ref cacheIndex, ref cacheLength, r / 4, totalLength);
        }

        /// <summary>
        /// Adds one segment length to the running total and stores it as a lap fraction in the next
        /// slot.
        /// </summary>
        private void _AddCheckPoint(ref int cacheIndex, ref float cacheLength, float addLength, float totalLength)
        {
            cacheLength += addLength;
            _checkPoints[cacheIndex++] = cacheLength / totalLength;
        }

        /// <summary>
        /// 根据进度获取位置
        /// </summary>
        /// <param name="percent">0表示起点,1表示终点</param>
        public Vector3 GetPostionByPercent(float percent, ESide side)
        {
            // Out-of-range input yields the centerline start point whatever the side.
            if (percent < 0 || percent > 1)
            {
                return _startPoint;
            }

            //计算终点位置半径
            float r = _roadR;
            // OUTER widens and INNER narrows the radius; MIDDLE keeps the centerline.
            if(side != ESide.MIDDLE)
            {
                r = _roadR + (side == ESide.INNER ? -_innerWidth : _innerWidth);
            }

            //第一段直线
            if (percent < _checkPoints[0])
            {
                float startX = (_turnPoints[0].x - _startPoint.x) * percent / _checkPoints[0] + _startPoint.x;
                float startZ = _startPoint.z - r;
                return new Vector3(startX, 0, startZ);
            }
            //第一段弯道
            if(percent < _checkPoints[1])
            {
                // Each arc turns its local fraction into an angle, here 0 to π/2, swinging from
                // below turn point 0 to its +x side.
                float p = (percent - _checkPoints[0]) / (_checkPoints[1] - _checkPoints[0]) * Mathf.PI / 2;
                Vector3 res = _turnPoints[0];
                res.x += Mathf.Sin(p) * r;
                res.z -= Mathf.Cos(p) * r;
                return res;
            }
            //第二段直线
            if (percent < _checkPoints[2])
            {
                float startX = _turnPoints[0].x + r;
                float startZ = (percent - _checkPoints[1]) / (_checkPoints[2] - _checkPoints[1]) * (_turnPoints[1].z - _turnPoints[0].z) + _turnPoints[0].z;
                return new Vector3(startX, 0, startZ);
            }
            //第二段弯道
            if (percent < _checkPoints[3])
            {
                // Half turn split at π/2: from turn point 1's +x side to its +z side, then on to
                // its -x side.
                float p = (percent - _checkPoints[2]) / (_checkPoints[3] - _checkPoints[2]) * Mathf.PI;
                Vector3 res = _turnPoints[1];
                if (p < Mathf.PI / 2)
                {
                    res.z += Mathf.Sin(p) * r;
                    res.x += Mathf.Cos(p) * r;
                }
                else
                {
                    p -= Mathf.PI / 2;
                    res.x -= Mathf.Sin(p) * r;
                    res.z += Mathf.Cos(p) * r;
                }
                return res;
            }
            //第三段弯道
            if (percent < _checkPoints[4])
            {
                // Through the turns around points 2 and 3 the sign is reversed, so INNER uses
                // _roadR + _innerWidth; these turns bend the opposite way, so the lanes swap
                // relative to the center.
                if (side != ESide.MIDDLE)
                {
                    r = _roadR - (side == ESide.INNER ? -_innerWidth : _innerWidth);
                }
                float p = (percent - _checkPoints[3]) / (_checkPoints[4] - _checkPoints[3]) * Mathf.PI / 2;
                Vector3 res = _turnPoints[2];
                res.z -= Mathf.Sin(p) * r;
                res.x += Mathf.Cos(p) * r;
                return res;
            }
            //第三段直线
            if (percent < _checkPoints[5])
            {
                if (side != ESide.MIDDLE)
                {
                    r = _roadR - (side == ESide.INNER ? -_innerWidth : _innerWidth);
                }
                float startX = (percent - _checkPoints[4]) / (_checkPoints[5] - _checkPoints[4]) * (_turnPoints[3].x - _turnPoints[2].x) + _turnPoints[2].x;
                float startZ = _turnPoints[2].z - r;
                return new Vector3(startX, 0, startZ);
            }
            //第四段弯道
            if (percent < _checkPoints[6])
            {
                if (side != ESide.MIDDLE)
                {
                    r = _roadR - (side == ESide.INNER ? -_innerWidth : _innerWidth);
                }
                float p = (percent - _checkPoints[5]) / (_checkPoints[6] - _checkPoints[5]) * Mathf.PI / 2;
                Vector3 res = _turnPoints[3];
                res.x -= Mathf.Sin(p) * r;
                res.z -= Mathf.Cos(p) * r;
                return res;
            }
            //第四段弯道
            if (percent < _checkPoints[7])
            {
                float p = (percent - _checkPoints[6]) / (_checkPoints[7] - _checkPoints[6]) * Mathf.PI;
                Vector3 res = _turnPoints[4];
                if (p < Mathf.PI / 2)
                {
                    res.z += Mathf.Sin(p) * r;
                    res.x += Mathf.Cos(p) * r;
                }
                else
                {
                    p -= Mathf.PI / 2;
                    res.x -= Mathf.Sin(p) * r;
                    res.z += Mathf.Cos(p) * r;
                }
                return res;
            }
            //第四段直线
            if (percent < _checkPoints[8])
            {
                float startX = _turnPoints[4].x - r;
                float startZ = (percent - _checkPoints[7]) / (_checkPoints[8] - _checkPoints[7]) * (_turnPoints[5].z - _turnPoints[4].z) + _turnPoints[4].z;
                return new Vector3(startX, 0, startZ);
            }
            //第五段弯道
            if (percent < _checkPoints[9])
            {
                float p = (percent - _checkPoints[8]) / (_checkPoints[9] - _checkPoints[8]) * Mathf.PI / 2;
                Vector3 res = _turnPoints[5];
                res.z -= Mathf.Sin(p) * r;
                res.x -= Mathf.Cos(p) * r;
                return res;
            }
            //第五段直线
            {
                // Fractions from entry 9 to 1 map x from turn point 5 back to the start point, so
                // percent 1 returns there.
                float startX = (_startPoint.x - _turnPoints[5].x) * (percent - _checkPoints[9]) / (1 - _checkPoints[9]) + _turnPoints[5].x;
                float startZ = _startPoint.z - r;
                return new Vector3(startX, 0, startZ);
            }
        }

        /// <summary>
        /// MIDDLE follows the centerline radius; INNER and OUTER shift it by _innerWidth.
        /// </summary>
        public enum ESide
        {
            MIDDLE,
            INNER,
            OUTER,
        }
    }
}
