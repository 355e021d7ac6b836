/*
 * Keeps a UI RectTransform on the screen position of a world point. Every LateUpdate, once
 * CameraManager is initialized, it projects WorldPosition to the screen and adds Offset. It
 * recomputes visibility and raises OnVisibleByCameraChanged only when the value flips, then calls
 * the subclass hook OnRefresh. The camera functions are cached statically on first use and shared
 * by all instances.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{

    public class WorldBasedUi : MonoBehaviour
    {
        private RectTransform _rectTr;
        protected RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        
        private static Func<Vector3, bool> _getVisibleByCamera;
        /// <summary>
        /// The delegate is bound to the CameraManager instance that exists on first access, and
        /// that binding is kept afterwards.
        /// </summary>
        private static Func<Vector3, bool> GetVisibleByCamera => _getVisibleByCamera ??= CameraManager.Instance.IsVisibleByCamera;
        
        private static Func<Vector3, Vector2> _getScreenPosition;

        private static Func<Vector3, Vector2> GetScreenPosition 
            => _getScreenPosition ??= CameraManager.Instance.WorldToScreenPosition;

        public Vector3 WorldPosition;
        public Vector2 Offset;

        public Action<bool> OnVisibleByCameraChanged;

        private bool _isVisibleByCamera;

        public bool IsVisibleByCamera
        {
            get => _isVisibleByCamera;
            private set
            {
                // Listeners hear only about transitions, not every frame.
                if (_isVisibleByCamera == value)
                    return;

                _isVisibleByCamera = value;
                OnVisibleByCameraChanged?.Invoke(value);
            }
        }

        public bool DisableGetVisibleByCamera;
        
        protected Action OnRefresh;
        
        [UsedImplicitly]
        private void LateUpdate()
        {
            if(!CameraManager.IsInitialized)
                return;
            
            // When DisableGetVisibleByCamera is set, the camera test is skipped and the UI counts
            // as visible.
            IsVisibleByCamera = DisableGetVisibleByCamera || GetVisibleByCamera(WorldPosition);
            // Offset is added after projection, so it is in screen units rather than world units.
            RectTr.position = GetScreenPosition(WorldPosition) + Offset;
            OnRefresh?.Invoke();
        }
    }
}
