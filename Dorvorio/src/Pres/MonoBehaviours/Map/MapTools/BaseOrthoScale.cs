/*
 * Scales a fixed factor by the map camera's orthographic size. The camera is looked up once
 * through CameraManager and cached in a static field shared by every instance.
 */
using Dorvorio.Pres.MonoBehaviours.Navigation;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    public class BaseOrthoScale
    {
        private static Camera _cam;

        private readonly float _orthoSizeMultiplier;
        private static Camera Cam => _cam ?? (_cam = CameraManager.Instance.MapCamera.Camera);

        public float Value => Cam.orthographicSize * _orthoSizeMultiplier;

        public BaseOrthoScale(float orthoSizeMultiplier)
        {
            _orthoSizeMultiplier = orthoSizeMultiplier;
        }
    }
}
