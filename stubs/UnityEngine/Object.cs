// Stand-in for Unity's UnityEngine.Object: identity, Unity's null check, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>As in Unity, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// This is plain reference equality, so a destroyed object's Equals(null) is false here.
        /// Unity's Equals uses the same destroyed-is-null check as ==, so there it is true.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        /// <summary>Moves the object's root into the scene that scene loads keep.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // For a child object this moves the whole root's scene. Unity instead warns that
                // DontDestroyOnLoad only works for root GameObjects and leaves the object where it
                // is.
                go.transform.root.gameObject.sceneName = Engine.DontDestroyOnLoadScene;
            }
        }

        public static Object Instantiate(Object original) => Instantiate(original, null);

        /// <summary>Copies the whole tree under parent, keeping its local position there.</summary>
        public static Object Instantiate(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        /// <summary>The active GameObjects of the loaded scenes, or the components of a type on them.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject))
            {
                return Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy).ToArray<Object>();
            }
            return Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray<Object>();
        }
    }

    /// <summary>Copies a tree of GameObjects with the serialized fields of their components.</summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.deferAwake++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        SerializedFields.CopyInto(from, pair.Value, map);
                    }
                }
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
            }
            finally
            {
                Engine.deferAwake--;
            }
            Engine.Awaken(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActiveWithoutMessages(source.activeSelf);
            map[source] = copy;
            Transform from = source.transform;
            if (from is RectTransform)
            {
                copy.AddComponent<RectTransform>();
            }
            from.CopyLocalInto(copy.transform);
            map[from] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            for (int i = 0; i < from.childCount; i++)
            {
                GameObject child = CloneTree(from.GetChild(i).gameObject, map);
                child.transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }
}
