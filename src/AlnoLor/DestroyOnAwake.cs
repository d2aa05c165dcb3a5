/*
 * Destroys the whole GameObject it sits on as soon as the component awakes.
 */
using UnityEngine;

namespace AlnoLor
{
    public class DestroyOnAwake : MonoBehaviour
    {
        void Awake()
        {
            Destroy(this.gameObject);
        }
    }
}
