/*
 * Converts between Unity float values and the integer logic types by multiplying by 10000 in one
 * direction and by 0.0001 in the other. Casts to int truncate toward zero, so 1.23456f becomes
 * 12345.
 */
using UnityEngine;

namespace AlnoLor.FixedMath
{
    public static class IntToViewTools
    {
        public static int ToLogicTime(float v)
        {
            return (int)(v * 10000);
        }
        public static IVector3 ToLogicPos(this Vector3 v)
        {
            return new IVector3((int)(v.x * 10000), (int)(v.y * 10000), (int)(v.z * 10000));
        }
        /// <summary>
        /// Scales the float by 10000 the same way ToLogicEularY does, then passes it to Euler as
        /// the y angle.
        /// </summary>
        public static IQuaternion ToLogicQuaternion(this float eularY)
        {
            return IQuaternion.Euler(0, (int)(eularY * 10000), 0);
        }
        public static int ToLogicEularY(this float eularY)
        {
            return (int)(eularY * 10000);
        }

        /// <summary>
        /// Reverses the 10000 scaling of ToLogicEularY; for example 900000 becomes 90f.
        /// </summary>
        public static float ToViewEularY(int v)
        {
            return v * 0.0001f;
        }
        public static Vector2 ToViewVector2(this IVector2 v)
        {
            return new Vector2(v.x * 0.0001f, v.y * 0.0001f);
        }
        public static Rect ToViewRect(this IntRect r)
        {
            float x = r.x * 0.0001f;
            float y = r.y * 0.0001f;
            float width = r.width * 0.0001f;
            float height = r.height * 0.0001f;
            return new Rect(x, y, width, height);
        }
        /// <summary>
        /// Multiplying by 1f first makes the division floating point, so 1/4 gives 0.25 rather than
        /// 0.
        /// </summary>
        public static float ToViewTime(this IntFactor v)
        {
            return 1f * v.numerator / v.denominator;
        }
        public static float ToViewEularY(this IntFactor v)
        {
            return 1f * v.numerator / v.denominator;
        }
        /// <summary>
        /// Each component goes through GetRealValue, so 10000 becomes 1.0f.
        /// </summary>
        public static Vector3 ToViewVector3(this IVector3 v)
        {
            return new Vector3(GetRealValue(v.x), GetRealValue(v.y), GetRealValue(v.z));
        }
        /// <summary>
        /// Components are scaled directly without normalising, so Unity receives whatever
        /// fixed-point values the quaternion holds.
        /// </summary>
        public static Quaternion ToViewQuaternion(this IQuaternion r)
        {
            return new Quaternion(GetRealValue(r.x), GetRealValue(r.y), GetRealValue(r.z), GetRealValue(r.w));
        }
        public static float GetRealValue(long i)
        {
            return 0.0001f * i;
        }
        /// <summary>
        /// Scales value like ToLogicEularY, rotates IVector3.forward by Euler(0, eulerY, 0), and
        /// converts the result to a Unity Vector3.
        /// </summary>
        public static Vector3 FromYaw(float value)
        {
            int eulerY = (int)(value * 10000);
            IQuaternion quaternion = IQuaternion.Euler(0, eulerY, 0);
            return (quaternion * IVector3.forward).ToViewVector3();
        }
    }
}
