/*
 * Deactivates its own GameObject on Awake, which keeps it in the scene but inactive.
 */
using UnityEngine;

namespace AlnoLor
{
    public class DisableOnAwake : MonoBehaviour
    {
        void Awake()
        {
            this.gameObject.SetActive(false);
        }
    }
}
