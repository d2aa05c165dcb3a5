/*
 * Enum for a point at a line's start, end or middle, and a 2D line stored as point plus direction.
 */
using UnityEngine;

namespace AlnoLor.FixedMath
{
    public enum EPointPosInLine
    {
        StartPos,
        EndPos,
        Middle,
    }

    //二维直线方向和点
    public struct ILine
    {
        public IVector2 point;            //直线经过的某一点
        public IVector2 direction;        //直线的方向
    }
}
