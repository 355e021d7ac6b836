/*
 * Drives one picker button for a MajorElement. Init paints the button in the element's colour.
 * AssignValueRatio and SetValueRatiosActive show or hide the element's share of the interval.
 * SetSelectedVisuals toggles the outline and plays a pop. Clicks leave only through OnClicked,
 * which the owner sets.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    /// <summary>
    /// Button for one major element (oxide) in the molecules picker. It can also show the oxide's
    /// share of the selected depth interval as a fill and a percentage.
    /// </summary>
    public class MoleculeInput : MonoBehaviour, IListItemSelectable
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _background;
        [SerializeField] private Image _selectedOutline;
        [SerializeField] private TMP_Text _label;

        [SerializeField, Space] private GameObject _ratioRoot;
        [SerializeField] private Image _ratioFill;
        [SerializeField] private TMP_Text _ratioText;

        public RectTransform RectTr => (RectTransform) transform;
        public Action OnClicked { get; set; }

        private bool _isSelected;
        private bool _baseInited;

        public MoleculeInput Init(MajorElement element)
        {
            // The guard lets Init run again on a reused button without stacking click listeners.
            // The lambda reads OnClicked at click time, so reassigning it later still takes
            // effect.
            if (!_baseInited)
            {
                _baseInited = true;
                _button.onClick.AddListener(() => OnClicked?.Invoke());
            }

            _label.text = element.Symbol;
            _background.color = element.Color;
            _ratioFill.color = element.Color;
            // The label sits on the element's colour, so its text colour is derived from that
            // colour and not from the theme.
            _label.color = element.Color.GetTintedContrastColor();
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _label.StyleTextKeepSize();
            _ratioText.StyleTextKeepSize();
            _selectedOutline.color = style.UiBlue;
        }

        /// <param name="ratio">The share from 0 to 1.</param>
        public void AssignValueRatio(float ratio)
        {
            // Only the fill's scale is clamped. For example, 0.256 gives an x scale of 0.256 and
            // "25.6 %", while 1.3 fills fully but reads "130 %".
            _ratioFill.rectTransform.localScale = new Vector3(Mathf.Clamp01(ratio), 1f, 1f);
            _ratioText.text = $"{ratio * 100f:0.#} %";
        }

        public void SetValueRatiosActive(bool active)
        {
            _ratioRoot.SetActive(active);
        }

        public void SetSelectedVisuals(bool isSelected)
        {
            // The pop plays only when the state changes, so a repeated value, including a first
            // false, stays still. The outline is set on every call.
            if (isSelected != _isSelected)
                _button.RectTr().TweenTogglePop(isSelected);
            _isSelected = isSelected;
            _selectedOutline.gameObject.SetActive(isSelected);
        }
    }
}
