/*
 * Starts the linked AnimatedObjectsOverTime sequence when this zone's collider begins to overlap
 * the camera's collider, once for each new overlap.
 */
using Dorvorio.Pres.MonoBehaviours.Navigation;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Animation
{
    public class TriggerZone : MonoBehaviour
    {
        public AnimatedObjectsOverTime Anim;
        private Collider _collider;
        private bool _hasCollided;

        public void Start()
        {
            _collider = GetComponent<Collider>();
            _collider.isTrigger = true;
            _hasCollided = false;
        }

        public void Update()
        {
            // Same edge detection as in AnimatedObjectsOverTime, so a camera that stays inside the
            // zone doesn't restart the animation every frame.
            if (IsColliding() && !_hasCollided)
            {
                StartAnimation();
                _hasCollided = true;
            }

            if (!IsColliding() && _hasCollided)
            {
                _hasCollided = false;
            }


        }

        private bool IsColliding()
        {
            // Axis-aligned bounds overlap with the collider on the camera object.
            return _collider.bounds.Intersects(CameraManager.Instance.UtmCamera.Camera.GetComponent<Collider>().bounds);
        }

        private void StartAnimation()
        {
            Anim.StartAnimation();
        }
    }
}
