/*
 * A clickable tile for one element ratio that shows either a single symbol or two element symbols
 * joined by a formula symbol. Init sets the labels, text colours and a background gradient from
 * the ratio, makes Difference ratios non-interactable and then applies the current theme. Init can
 * run many times on the same pooled instance, because the click listener is added only once.
 * SetSelectedVisuals later switches the labels between the colours Init cached and a muted theme
 * colour, so Init must run before selection changes are shown. A button click is forwarded to
 * whatever OnClicked holds at that moment.
 */
using System;
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Michsky.UI.ModernUIPack;
using Color = UnityEngine.Color;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public class ElementRatioInput : HoverHandler, ListSelectionInput.IListItemSelectable
    {
        [SerializeField] private UIGradient _gradientBg;
        [SerializeField] private Button _button;
        [SerializeField] private Image _buttonBg;
        [SerializeField] private Image _outline;
        [SerializeField] private TMP_Text _formulaText;

        [SerializeField, Space] private TMP_Text _singleElLabel;
        [SerializeField] private TMP_Text _el1Label;
        [SerializeField] private TMP_Text _el2Label;

        public RectTransform RectTr => (RectTransform) transform;
        public Action OnClicked { get; set; }


        /// <summary>
        /// These hold the label colours for the selected state. SetSelectedVisuals overwrites the
        /// label colours on every call, so it needs these cached values to restore them.
        /// _textColor2 is only set for formula ratios, whose second label is the only one that uses
        /// it.
        /// </summary>
        private Color _textColor1;
        private Color _textColor2;
        private bool _hasFormula;
        private bool _baseInited;
        /// <summary>
        /// Guarded by _baseInited because Init runs again on reused and re-initialised tiles.
        /// Without the guard, each call would add another listener and one click would invoke
        /// OnClicked several times. The lambda reads OnClicked at click time, so reassigning it
        /// later still takes effect.
        /// </summary>
        private void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;

            _button.onClick.AddListener(() => OnClicked?.Invoke());
        }

        public ElementRatioInput Init(ElementRatio elementRatio)
        {
            InitBase();

            _hasFormula = elementRatio.Formula != RatioFormula.None;

            // A ratio with formula None shows only the single label. Fraction and Difference show
            // the formula text and both element labels instead.
            _singleElLabel.gameObject.SetActive(!_hasFormula);
            _formulaText.gameObject.SetActive(_hasFormula);
            _el1Label.gameObject.SetActive(_hasFormula);
            _el2Label.gameObject.SetActive(_hasFormula);
            switch (elementRatio.Formula)
            {
                case RatioFormula.None:
                    _singleElLabel.text = elementRatio.Symbol;
                    _singleElLabel.color = elementRatio.Color.GetTintedContrastColor();
                    _textColor1 = elementRatio.Color.GetTintedContrastColor();
                    // The same colour at both ends of the gradient gives a solid fill in the
                    // ratio's own colour.
                    _gradientBg.EffectGradient.SetKeys(
                        new GradientColorKey[]
                        {
                            new GradientColorKey(elementRatio.Color, 0),
                            new GradientColorKey(elementRatio.Color, 1),
                        },
                        new GradientAlphaKey[]
                        {
                            new GradientAlphaKey(1, 0),
                            new GradientAlphaKey(1, 1)
                        });
                    break;
                case RatioFormula.Fraction:
                case RatioFormula.Difference:
                    var symbol = PlotUtility.GetSymbol(elementRatio.Formula);
                    _formulaText.text = symbol;
                    // A one-character formula symbol is drawn at size 21 and any longer symbol at
                    // 11.
                    _formulaText.fontSize = symbol.Length <= 1 ? 21 : 11;
                    _formulaText.color = elementRatio.Color.GetTintedContrastColor();
                    _textColor1 = elementRatio.Element1.Color.GetTintedContrastColor();
                    _textColor2 = elementRatio.Element2.Color.GetTintedContrastColor();
                    _el1Label.color = _textColor1;
                    _el1Label.text = elementRatio.Element1.Symbol;
                    _el2Label.color = _textColor2;
                    _el2Label.text = elementRatio.Element2.Symbol;
                
                    // Element1's colour holds from 0.2 to 0.6 and then blends to Element2's colour
                    // at 0.8. Unity gradients clamp to the first and last keys, so 0 to 0.2 is
                    // Element1's colour and 0.8 to 1 is Element2's colour.
                    _gradientBg.EffectGradient.SetKeys(
                        new GradientColorKey[]
                        {
                            new GradientColorKey(elementRatio.Element1.Color, 0.2f),
                            new GradientColorKey(elementRatio.Element1.Color, 0.4f),
                            new GradientColorKey(elementRatio.Element1.Color, 0.6f),
                            new GradientColorKey(elementRatio.Element2.Color, 0.8f),
                        },
                        new GradientAlphaKey[]
                        {
                            new GradientAlphaKey(1, 0),
                            new GradientAlphaKey(1, 1)
                        });
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The outline keeps the ratio's own colour. SetSelectedVisuals also derives the
            // selected formula-text colour from it.
            _outline.color = elementRatio.Color;

            // This must come before SetTheme. SetTheme refreshes the visuals, which read
            // _button.interactable to pick the text alpha, so the reverse order would use the
            // previous tile's state.
            SetInteractable(elementRatio.Formula != RatioFormula.Difference);
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        /// <summary>
        /// Stays white until SetTheme replaces it with the theme's main font colour at 0.75 alpha.
        /// </summary>
        private Color _offTextColor = Color.white;
        public void SetTheme(IUiStyle style)
        {
            foreach (var text in new[]
                     {
                         _singleElLabel,
                         _formulaText,
                         _el1Label,
                         _el2Label,
                     })
                text.font = style.RegularUiFontTmp;
            _offTextColor = style.UiMainFontColor.Alpha(0.75f);
            RefreshSelectedVisuals();
        }


        private void RefreshSelectedVisuals()
        {
            SetSelectedVisuals(_isSelected);
        }
        
        private bool _isSelected;
        /// <summary>
        /// The pop tween plays only when the selected state actually changes, so
        /// RefreshSelectedVisuals re-applies colours without animating. Labels get alpha 1, or 0.5
        /// while the button is not interactable. For example, an unselected Difference tile shows
        /// its labels in _offTextColor at 0.5 alpha.
        /// </summary>
        public void SetSelectedVisuals(bool isSelected)
        {
            if (isSelected != _isSelected)
                _button.RectTr().TweenTogglePop(isSelected);
            _isSelected = isSelected;
            _gradientBg.enabled = isSelected;
            _buttonBg.color = Color.white.Alpha(isSelected ? 1 : 0);
            _gradientBg.EffectGradient.SetKeys(_gradientBg.EffectGradient.colorKeys, _gradientBg.EffectGradient.alphaKeys); // Fixes a bug related to colour change on enlarging/shrinking

            var alpha = _button.interactable ? 1 : 0.5f;
            _singleElLabel.color = (isSelected ? _textColor1 : _offTextColor).Alpha(alpha);
            _el1Label.color = (isSelected ? _textColor1 : _offTextColor).Alpha(alpha);
            _el2Label.color = (isSelected ? _textColor2 : _offTextColor).Alpha(alpha);
            // When selected, the formula text uses the contrast colour of the outline, which is
            // the ratio's colour set in Init.
            _formulaText.color = (isSelected ? _outline.color.GetTintedContrastColor() : _offTextColor).Alpha(alpha);
        }

        private void SetInteractable(bool interactable)
        {
            _button.interactable = interactable;
            _outline.SetAlpha(interactable ? 1 : 0.5f);
        }
    }
}
