/*
 * Creates the instance lazily: the first read while _instance is null builds a new GameObject,
 * adds a T component to it and names it after T's type.
 */
using UnityEngine;
namespace AlnoLor
{
   public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;
        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject gameObject = new GameObject();
                    _instance = gameObject.AddComponent<T>() ;
                    gameObject.name = _instance.GetType().ToString();
                }
                return _instance;
            }
        }
    }
}
