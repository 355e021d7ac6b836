/*
 * Links a wellbore list row to a map object's hover state in both directions. Pointer enter and
 * exit set IsHovered on the map object, and any change to IsHovered tints or clears the row
 * background. Init must run before pointer events, because the handlers use the map object and the
 * style it stores.
 */
using DG.Tweening;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    public class LabeledWellboreToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Fully transparent black; lerping 0.6 of the way toward UiActivePrimary gives 60 percent
        /// of each channel, alpha included.
        /// </summary>
        private readonly Color _emptyColor = new Color(0f, 0f, 0f, 0f);

        [HideInInspector]
        public WellZoneToggleGroup ToggleGroup;
        [SerializeField] private Toggle _toggle;
        public Image ToggleImage;
        public GameObject NotValidGameObject;

        public Button DeleteButton;

        [SerializeField] private Image _backgroundImage;
        private IUiStyle _style;
        private MapObject _mapObject; //can be whichever map object was given (e.g. WellZoneCase, PseudoWellzoneCase, WellboreCase)
        
        public void Init(WellZoneToggleGroup toggleGroup, MapObject mapObject)
        {
            ToggleGroup = toggleGroup;
            _style = ApplicationSettings.Theme.UiStyle;
            _mapObject = mapObject;

            // The subscription makes hover changes made outside this row show on the row as well.
            _mapObject.IsHovered.OnValueChanged += SetHoverState;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _mapObject.IsHovered.Set(true);

            var hoverColor = Color.Lerp(_emptyColor, _style.UiActivePrimary, 0.6f);
            _backgroundImage.DOColor(hoverColor, 0.1f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _mapObject.IsHovered.Set(false);

            _backgroundImage.DOColor(_emptyColor, 0.1f);
        }

        private void SetHoverState()
        {
            if(_mapObject.IsHovered.Value)
            {
                var hoverColor = Color.Lerp(_emptyColor, _style.UiActivePrimary, 0.6f);
                _backgroundImage.DOColor(hoverColor, 0.1f);
            } else {
                _backgroundImage.DOColor(_emptyColor, 0.1f);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes so the map object no longer calls into a destroyed row, and clears the
            // hover state so it does not stay set after the row is gone.
            if(_mapObject != null)
            {
                _mapObject.IsHovered.OnValueChanged -= SetHoverState;
                _mapObject.IsHovered.Set(false);
            }
        }
    }
}
