using DG.Tweening;
using UnityEngine;

namespace MainGame
{
    /// <summary>
    /// The race camera.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        const float SHAKE_TIME = 0.3f;
        const float SHAKE_STRENGTH = 1f;

        /// <summary>
        /// Shakes the camera for a moment; it ends where it was.
        /// </summary>
        public void ShakeCamera()
        {
            transform.DOShakePosition(SHAKE_TIME, SHAKE_STRENGTH);
        }
    }
}
