using Dorvorio.Pres.MonoBehaviours.Navigation;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers
{
    /// <summary>
    /// Keeps a map element the same size on screen: on every zoom of the 2D map camera it is
    /// rescaled from the camera's orthographic size.
    /// </summary>
    public class ObjectSizeScaler : MonoBehaviour
    {
        [SerializeField] protected float _sizeMultiplier = 0.01f;

        public void Refresh()
        {
            if (!CameraManager.IsInitialized)
                return;

            Apply(CameraManager.Instance.MapCamera.Camera.orthographicSize);
        }

        /// <summary>World units one screen pixel spans at the orthographic size.</summary>
        protected static float WorldPerPixel(float orthographicSize) => 2 * orthographicSize / Mathf.Max(1, Screen.height);

        protected virtual void Apply(float orthographicSize)
        {
            transform.localScale = Vector3.one * orthographicSize * _sizeMultiplier;
        }

        private void Subscribe()
        {
            if (!this || !isActiveAndEnabled)
                return;

            CameraManager.Instance.OnZoomChanged -= Refresh;
            CameraManager.Instance.OnZoomChanged += Refresh;
            Refresh();
        }

        [UsedImplicitly]
        private void OnEnable() => CameraManager.OnInitialized(Subscribe);

        [UsedImplicitly]
        private void OnDisable()
        {
            if (CameraManager.IsInitialized && CameraManager.Instance)
                CameraManager.Instance.OnZoomChanged -= Refresh;
        }
    }
}
