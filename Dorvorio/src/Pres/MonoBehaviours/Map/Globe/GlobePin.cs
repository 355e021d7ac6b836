/*
 * Places a marker on the globe at a geographic position, optionally with a label, and turns it to
 * face the globe centre at the origin. On each LateUpdate while the globe camera is active, it
 * shows the pin when the pin lies on the camera's side of the globe and the beacon otherwise. The
 * label is given the same visibility test. Theme changes recolor both meshes, and OnDestroy
 * removes the theme subscription and the label.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using JetBrains.Annotations;
using UnityEngine;
using Vector2d = Mapbox.Utils.Vector2d;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using System;

namespace Dorvorio.Pres.MonoBehaviours.Map.Globe
{
    public class GlobePin : MonoBehaviour
    {
        [SerializeField] private Transform _pin;
        [SerializeField] private Transform _beacon;

        private GlobeNavigationHandler GlobeNav => CameraManager.Instance.GlobeCamera;

        private ObjectLabel _label;

        private bool _isInitialized;
        private Action _onDestroying;

        public GlobePin Init(Vector2d position, string name, ILabelSettings labelSettings)
        {
            var globePos = MapManager.Instance.GeoToGlobePosition(position);

            if (labelSettings != null)
            {
                // The label is created once and reused when Init runs again.
                if (!_label)
                {
                    // Parented under the label manager's container rather than this pin, so
                    // OnDestroy has to destroy it explicitly.
                    _label = Instantiate(UiManager.Instance.PrefabContainer.UiContainer.ObjectLabelPrefab, MapObjectLabelManager.Parent)
                        .InitLabel();
                }

                _label.SetLabel(name, globePos, IsVisibleByGlobe, labelSettings);
            }

            gameObject.name = $"GlobePin {name}";
            transform.position = globePos;
            transform.LookAt(Vector3.zero);

            Action<ITheme> setThemeAction = theme => SetTheme(theme.UiStyle);

            ApplicationSettings.OnSetTheme += setThemeAction;

            // Each Init adds one subscription and its matching removal, so every subscription is
            // undone on destroy.
            _onDestroying += () => ApplicationSettings.OnSetTheme -= setThemeAction;

            SetTheme(ApplicationSettings.Theme.UiStyle);
            _isInitialized = true;
            return this;
        }

        private void SetTheme(IUiStyle style)
        {
            // One material instance is shared by the pin and the beacon.
            var material = MaterialFactory.UnlitColor(style.UiGreen);

            _pin.GetComponent<MeshRenderer>().material = material;
            _beacon.GetComponent<MeshRenderer>().material = material;
        }

        [UsedImplicitly]
        private void LateUpdate()
        {
            // Before Init, or while the globe camera is inactive, the pin and beacon keep their
            // last active state.
            if (!_isInitialized || !GlobeNav.CameraActive)
            {
                return;
            }

            var visible = IsVisibleByGlobe();
            _pin.gameObject.SetActive(visible);
            _beacon.gameObject.SetActive(!visible);
        }

        private bool IsVisibleByGlobe()
        {
            if (!GlobeNav.CameraActive)
            {
                return false;
            }

            var camPos = GlobeNav.Camera.transform.position;
            // With the camera at (0,0,10), a pin at (0,0,1) gives -1 for both products and is
            // visible, while a pin at (0,0,-1) gives +1 for the second product, so the beacon
            // shows instead.
            return Vector3.Dot((camPos - Vector3.zero).normalized, (transform.position - camPos).normalized) < 0f &&
                   Vector3.Dot((Vector3.zero - camPos).normalized, (transform.position - Vector3.zero).normalized) < 0f;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            _onDestroying?.Invoke();

            if (_label)
            {
                Destroy(_label.gameObject);
            }
        }
    }
}
