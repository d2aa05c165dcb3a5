/*
 * Holds a root Transform so path lookups can omit it; SeekUI<T>(path) passes the stored root to
 * the two-argument SeekUI.
 */
using UnityEngine;

namespace AlnoLor.UI
{

    public partial class UISeeker
    {
        Transform _root;
        public UISeeker(Transform root)
        {
            _root = root;
        }

        public T SeekUI<T>(string path) where T : Object
        {
            return SeekUI<T>(_root, path);
        }

    }
}
