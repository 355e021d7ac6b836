/*
 * A colored chip for one ColorLabelPair that shows selection by swapping a filled background with
 * contrasting bold text for a colored border with the theme font color. Init sets the label and
 * colors, resets the selected state and applies the theme, and SetTheme reapplies the current
 * state so text colors follow a theme change. Button clicks are forwarded through OnClicked, which
 * the owning list assigns and clears.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    public class ColorTextItem : MonoBehaviour, IListItemSelectable
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;

        [SerializeField, Space] private Image _fill;
        [SerializeField] private Image _border;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());

        public TMP_Text Label => _label;

        public Action OnClicked { get; set; }

        private Color _color;

        private Color _textColorOff;
        private Color _textColorOn;
        /// <summary>
        /// Starts false, so the SetSelectedVisuals(false) call in Init plays no pop animation.
        /// </summary>
        private bool _isSelected;

        [UsedImplicitly]
        private void Start()
        {
            // The listener is added once and calls whatever OnClicked holds at click time, so the
            // list can replace or null OnClicked without touching the button.
            _button.onClick.AddListener(() => { OnClicked?.Invoke(); });
        }

        public ColorTextItem Init(ColorLabelPair colorLabel)
        {
            _label.text = colorLabel.Label;
            _color = colorLabel.Color;
            // The selected text color is derived from the item color so it stays readable on the
            // filled background.
            _textColorOn = _color.GetTintedContrastColor();

            _fill.color = _color;
            _border.color = _color;

            // On the first Init _textColorOff is still unset here; SetTheme sets it and then
            // reapplies the visuals with the right colors.
            SetSelectedVisuals(false);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }
        
        public void SetTheme(IUiStyle style)
        {
            _textColorOff = style.UiMainFontColor;

            ComponentStyling.StyleText(_label, TextType.Regular);
            SetSelectedVisuals(_isSelected);
        }

        public void SetSelectedVisuals(bool isSelected)
        {
            // The pop animation plays only on a real state change, so reapplying the same state
            // from SetTheme does not animate.
            if (isSelected != _isSelected)
            {
                _button.RectTr().TweenTogglePop(isSelected);
            }
            
            _isSelected = isSelected;

            _label.color = isSelected ? _textColorOn : _textColorOff;
            _label.fontWeight = isSelected ? FontWeight.Bold : FontWeight.Regular;
            // Fill and border are never shown together: selected shows the fill, unselected shows
            // the border.
            _fill.gameObject.SetActive(isSelected);
            _border.gameObject.SetActive(!isSelected);
        }
    }
}
