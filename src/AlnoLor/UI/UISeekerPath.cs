using UnityEngine;

namespace AlnoLor.UI
{
    public partial class UISeeker
    {
        /// <summary>
        /// The component T of the object at path under root: a leading '*' finds the object of that
        /// name anywhere under root, otherwise the path is relative to root. Null when not found.
        /// </summary>
        public T SeekUI<T>(Transform root, string path) where T : Object
        {
            Transform target = path.StartsWith("*") ? _FindDeep(root, path.Substring(1)) : root.Find(path);
            if (target == null)
            {
                LTDebug.LogError("找不到UI:" + path);
                return null;
            }
            return target.GetComponent<T>();
        }

        static Transform _FindDeep(Transform root, string name)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                Transform found = child.name == name ? child : _FindDeep(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
