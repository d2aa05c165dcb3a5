/*
 * Passes this object's collision and trigger messages from Unity on to delegate fields, so code
 * elsewhere can react to them without being a component on this object.
 */
using System;
using UnityEngine;

namespace MainGame
{
    /// <summary>
    /// Hands the physics messages of its object on to whoever listens.
    /// </summary>
    public class CollisionChecker : MonoBehaviour
    {
        public Action<Collision> onCollisionEnter;
        public Action<Collider> onTriggerEnter;
        public Action<Collider> onTriggerExit;

        void OnCollisionEnter(Collision collision)
        {
            // A message that arrives while no listener is set is dropped, not kept for later.
            if (onCollisionEnter != null)
            {
                onCollisionEnter(collision);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (onTriggerEnter != null)
            {
                onTriggerEnter(other);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (onTriggerExit != null)
            {
                onTriggerExit(other);
            }
        }
    }
}
