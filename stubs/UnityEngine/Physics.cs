// Stand-in for Unity's physics: sphere colliders tested for overlap once a frame. A pair in which
// either is a trigger sends OnTriggerEnter and OnTriggerExit (the other collider) to the scripts on
// each collider's object; a solid pair sends OnCollisionEnter (a Collision naming the other
// object). Colliders under one root are one body and never meet.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        bool m_IsTrigger;
        [SerializeField]
        bool m_Enabled = true;

        /// <summary>
        /// isTrigger is read-only here, unlike Unity, where a script can set it.
        /// </summary>
        public bool isTrigger => m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public sealed class SphereCollider : Collider
    {
        [SerializeField]
        Vector3 m_Center;
        [SerializeField]
        float m_Radius = 0.5f;

        internal Vector3 worldCenter => transform.TransformPoint(m_Center);

        internal float worldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }
    }

    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; }

        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>The physics step of the engine's frame.</summary>
    internal static class Physics
    {
        static readonly HashSet<(SphereCollider, SphereCollider)> contacts = new HashSet<(SphereCollider, SphereCollider)>();

        static Physics()
        {
            Engine.EngineReset += contacts.Clear;
        }

        public static void Simulate()
        {
            SphereCollider[] colliders = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<SphereCollider>()).Where(c => c.enabled).ToArray();
            contacts.RemoveWhere(pair => !colliders.Contains(pair.Item1) || !colliders.Contains(pair.Item2));
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    if (a.transform.root == b.transform.root)
                    {
                        continue;
                    }
                    // Any two spheres meet here, unlike Unity, which sends contact messages only
                    // when one of the pair has a Rigidbody.
                    bool touching = Vector3.Distance(a.worldCenter, b.worldCenter) < a.worldRadius + b.worldRadius;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Only Enter and trigger Exit are sent here; unlike Unity, a solid pair that
                    // parts sends no OnCollisionExit, and no Stay messages are sent.
                    if (touching && contacts.Add((a, b)))
                    {
                        Tell(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                    }
                    else if (!touching && contacts.Remove((a, b)) && trigger)
                    {
                        Tell(a, b, "OnTriggerExit");
                    }
                }
            }
        }

        static void Tell(SphereCollider a, SphereCollider b, string message)
        {
            bool trigger = message != "OnCollisionEnter";
            foreach (MonoBehaviour script in a.gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.Send(script, message, trigger ? (object)b : new Collision(b));
            }
            foreach (MonoBehaviour script in b.gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.Send(script, message, trigger ? (object)a : new Collision(a));
            }
        }
    }

    /// <summary>A camera: the stand-in renders nothing.</summary>
    public sealed class Camera : Behaviour
    {
    }
}
