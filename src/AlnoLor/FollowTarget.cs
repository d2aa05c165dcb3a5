/*
 * Each LateUpdate, while isFollowing is set and the target exists, this copies the target's
 * position onto this object one axis at a time. A frozen axis keeps whatever value was last stored
 * for it. The stored position starts as the object's own position at Start. The position from
 * Awake is kept separately so the object can be reset to it.
 */
using UnityEngine;

namespace AlnoLor
{
    public class FollowTarget : MonoBehaviour
    {
        public Transform pFollowTarget;
        public bool freazeX;//冻结X轴历史数据(用的是初始历史数据）
        public bool freazeY;
        public bool freazeZ;
        public bool isFollowing;

        Vector3 oldPosition;
        Vector3 initPosition;
        void Awake()
        {
            this.initPosition = this.transform.position;
        }

        void Start()
        {
            this.oldPosition = this.transform.position;
        }

        void LateUpdate()
        {
            // The target test uses Unity's object truth check, so a destroyed target stops
            // following just as a null one does.
            if (this.isFollowing && this.pFollowTarget)
            {
                if (!this.freazeX)
                {
                    this.oldPosition.x = this.pFollowTarget.position.x;
                }

                if (!this.freazeY)
                {
                    this.oldPosition.y = this.pFollowTarget.position.y;
                }

                if (!this.freazeZ)
                {
                    this.oldPosition.z = this.pFollowTarget.position.z;
                }
                this.transform.position = this.oldPosition;
            }
        }

        /// <summary>
        /// Moves back to the Awake position but leaves the stored follow position alone, so an
        /// active follow overwrites this on the next LateUpdate.
        /// </summary>
        public void ResetPostion()
        {
            this.transform.position = this.initPosition;
        }
    }

}
