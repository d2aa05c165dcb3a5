// Stand-in for Unity's GameObject: a named, activatable holder of components in a scene or an asset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>True for the objects of a loaded bundle: they are in no scene and never wake.</summary>
        internal readonly bool isAsset;
        /// <summary>The scene of a root object (children are in their root's scene).</summary>
        internal string sceneName;
        bool m_IsActive = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.creatingAssets;
            sceneName = SceneManager.GetActiveScene().name;
            var transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isAsset)
            {
                Engine.objects.Add(this);
            }
        }

        public GameObject gameObject => this;

        public Transform transform => (Transform)components[0];

        public bool activeSelf => m_IsActive;

        public bool activeInHierarchy => m_IsActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Wakes the scripts that become active in the hierarchy for the first time.</summary>
        public void SetActive(bool value)
        {
            if (m_IsActive == value)
            {
                return;
            }
            m_IsActive = value;
            if (value)
            {
                Engine.Awaken(this);
            }
        }

        internal void SetActiveWithoutMessages(bool value)
        {
            m_IsActive = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adding a RectTransform replaces the object's Transform, as in Unity.</summary>
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            if (component is RectTransform rect)
            {
                Transform old = transform;
                old.MoveInto(rect);
                components[0] = rect;
                old.destroyed = true;
                return rect;
            }
            components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        /// <summary>The first T on this object or its parents, active ones only.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(typeof(T));
                    if (c != null)
                    {
                        return (T)(object)c;
                    }
                }
            }
            return default(T);
        }
    }
}
