using System;
using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// A camera mask that leaves a circle open round a world point; while enabled it hands the point
    /// and the radius (in screen pixels) to its material each frame for the renderer.
    /// </summary>
    public class LTCircleMask : MonoBehaviour
    {
        [Serializable]
        public class CircleItem
        {
            public Vector3 pos;
            public float radius;
        }

        public CircleItem _item = new CircleItem();

        [SerializeField]
        Material _material;

        void LateUpdate()
        {
            _material.SetVector("_Center", _item.pos);
            _material.SetFloat("_Radius", _item.radius);
        }
    }
}
