/*
 * Drives a clickable pin placed on a globe at a latitude and longitude. Initialize sets the label,
 * places the pin through MapManager and turns it toward the world origin, and Update keeps the
 * sphere facing the globe camera found in Start. Hovering grows the pin and leaving shrinks it:
 * DOTween animates the scale and sphere height while the collider is resized at once. A click
 * moves the globe camera to the pin, and a second click within two seconds opens an info panel
 * when a view model was supplied.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.ScriptableViewModels;

namespace Dorvorio.Pres.Temp
{
    public class GlobePinPrefab : MonoBehaviour
    {
        public TextMeshPro Label;
        public GameObject Sphere;
        public GameObject ScaleObject;
        public RectTransform ScalingCircle;
        public BoxCollider Collider;


        private float _animSpeed = 0.5f;

        private float _regularSphereScale = 5f;
        private float _largeSphereScale = 8;

        private float _minScale = 1f;
        private float _maxScale = 1.6f;

        /// <summary>
        /// The longest gap, in seconds, between two clicks that still counts as a double click;
        /// Start sets it to 2.
        /// </summary>
        private float _clickSpeed;
        private float _timeSinceLastClick;

        private bool _hasBeenClicked;

        private Transform _lookAtObject;
        private GlobeNavigationHandler _camHandler;
        private CameraManager _viewMan;
        private Mapbox.Utils.Vector2d _latLongPos;

        // cache the lat and lon, so we dont have to compute it every time
        private float _lat = 0;
        private float _lon = 0;
        
        private InfoPanelFromScriptableViewModel _fromScriptableViewModel = null;

        void Start()
        {
            _clickSpeed = 2;
            _timeSinceLastClick = Time.time;
            _lookAtObject = FindObjectOfType<GlobeNavigationHandler>().Camera.transform;
        }

        void Update()
        {
            Sphere.transform.LookAt(_lookAtObject);
        }

        public void Initialize(string labelText, Mapbox.Utils.Vector2d latLonPos, InfoPanelFromScriptableViewModel fromScriptableViewModel = null)
        {
            Label.text = labelText;
            _lat = (float) latLonPos.x;
            _lon = (float) latLonPos.y;
            _latLongPos = latLonPos;
            _fromScriptableViewModel = fromScriptableViewModel;

            // always start from regular size
            Sphere.transform.localScale = new Vector3(_regularSphereScale, _regularSphereScale, _regularSphereScale);

            _camHandler = FindObjectOfType<GlobeNavigationHandler>();
            _viewMan = FindObjectOfType<CameraManager>();
            var position = MapManager.Instance.GeoToGlobePosition(latLonPos);

            // This uses the object's existing name, not labelText, so a prefab instance named
            // Pin(Clone) becomes GlobePin Pin(Clone).
            this.gameObject.name = "GlobePin " + name;
            this.transform.position = position;
            // This points the pin's forward axis at the origin, so the negative-z collider centre
            // set in ScaleUp and ScaleDown extends away from the origin.
            this.transform.LookAt(Vector3.zero);
        }

        /// <summary>
        /// Unity calls this every frame while the cursor stays over the collider, so ScaleUp and
        /// its tweens are issued again and again during a hover.
        /// </summary>
        void OnMouseOver()
        {
            ScaleUp();
        }

        void OnMouseDown()
        {
            CameraManager.Instance.GlobeCamera.SetPosition(_latLongPos);

            // double click detection
            if (Time.time - _timeSinceLastClick < _clickSpeed && !_hasBeenClicked)
            {
                Debug.Log($"Pin {Label.text} has been double clicked.");

                if (_fromScriptableViewModel != null)
                {
                    UiManager.Instance.MakeGenericInfoPanelFromScriptableObject(_fromScriptableViewModel);
                }
            }
            _timeSinceLastClick = Time.time;
        }

        void OnMouseExit()
        {
            ScaleDown();
        }

        void ResetHasBeenClicked()
        {
            _hasBeenClicked = false;
        }

        public void ScaleUp()
        {
            Vector3 s = new Vector3(_maxScale, _maxScale, _maxScale);

            // With _maxScale 1.6 the box is 160 deep and centred at z -80, so it spans z 0 to
            // -160; ScaleDown gives 100 deep centred at -50. The box changes instantly, while the
            // tweens take _animSpeed.
            Collider.size = new Vector3(20 , 20, _maxScale * 100);
            Collider.center = new Vector3(0, 0, (-_maxScale * 100) / 2);

            ScaleObject.transform.DOScale(s, _animSpeed);
            Sphere.transform.DOLocalMoveY(_maxScale * 100, _animSpeed);
            
            Label.fontSize = 40;
        }

        public void ScaleDown()
        {
            Vector3 s = new Vector3(_minScale, _minScale, _minScale);

            Collider.size = new Vector3(20 , 20, _minScale * 100);
            Collider.center = new Vector3(0, 0, (-_minScale * 100) / 2);

            ScaleObject.transform.DOScale(s, _animSpeed);
            Sphere.transform.DOLocalMoveY(_minScale * 100, _animSpeed);
            
            Label.fontSize = 30;
        }
    }
}
