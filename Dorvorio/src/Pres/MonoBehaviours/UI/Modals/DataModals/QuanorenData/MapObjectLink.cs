/*
 * A list entry for a map object that shows its sprite and name and, while hovered, fades in two
 * buttons: one focuses the camera on the object and the other opens its info panel. BaseInit wires
 * the hover and the button clicks only once, and Init then fills the entry and re-points the two
 * actions. The same entry can therefore be reused for another object without stacking listeners.
 */
using System;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData
{
    public class MapObjectLink : HoverHandler
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _label;

        [Space]
        [SerializeField] private Image _positionButtonPreview;
        [SerializeField] private Image _infoButtonPreview;

        [Space]
        [SerializeField] private FadeableElement _buttonsFader;
        [SerializeField] private Image _buttonsBg;
        [SerializeField] private Button _positionButton;
        [SerializeField] private Button _infoPanelButton;

        /// <summary>
        /// The button listeners call these fields rather than capturing a map object, so each Init
        /// only swaps what a click does; both stay null until the first Init.
        /// </summary>
        private Action GoToPosition, OpenInfoPanel;
        private bool _baseInited;

        private void BaseInit()
        {
            if (_baseInited) return;
            _baseInited = true;

            OnHoverEnter = _buttonsFader.Show;
            OnHoverExit = _buttonsFader.Hide;

            _positionButton.onClick.AddListener(() => GoToPosition?.Invoke());
            _infoPanelButton.onClick.AddListener(() => OpenInfoPanel?.Invoke());
        }

        public void Init(MapObject mapObject)
        {
            BaseInit();

            _icon.sprite = mapObject.Sprite;
            _label.text = (string)mapObject.Name;

            GoToPosition = () => CameraManager.Instance.FocusMapObject(mapObject);
            OpenInfoPanel = () => InfoPanel.OpenInfoPanel(mapObject, false);
            // Starts with the buttons hidden without a fade, so a reused entry doesn't keep
            // showing them from an earlier hover.
            _buttonsFader.HideImmediate();
        }

        public void SetTheme(IUiStyle style)
        {
            _icon.color = style.IconColor;
            ComponentStyling.StyleTextKeepSize(_label);

            _positionButtonPreview.color = style.IconColor.Alpha(0.5f);
            _infoButtonPreview.color = style.IconColor.Alpha(0.5f);

            ComponentStyling.SetSelectableColors(_positionButton, SelectableStyle.Icon);
            ComponentStyling.SetSelectableColors(_infoPanelButton, SelectableStyle.Icon);
            _buttonsBg.color = style.Button;
        }
    }
}
