/*
 * One legend entry: a label and two color images. Each image shows a base color that SetTint
 * blends toward that color's own gray and fades by opacity.
 */
using System;
using DG.Tweening;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.ColorLegendWidget
{
    public class LabeledColorLegend : MonoBehaviour
    {
        [SerializeField] private Image[] _legendColor;
        [SerializeField] private TMP_Text _legendText;
        private Color[] _baseColor = new Color[2];

        public void Init(NamedColor color)
        {
            // A color with more than one stripped part uses that array directly, and only its
            // first two entries are drawn; a single color fills both slots.
            if (color.StrippedColor.Length > 1)
            {
                _baseColor = color.StrippedColor;
            }
            else
            {
                _baseColor[0] = color.Color;
                _baseColor[1] = color.Color;
            }
            // Full saturation and opacity with no tween, so the entry starts at its base colors.
            SetTint(1, 1, false);
           
            SetLabelText(color.Name);
        }

        private void SetLabelText(string inputText)
        {
            // An empty name shows as N/A; other names are upper-cased.
            _legendText.text = inputText != "" ? inputText.ToUpper() : "N/A";
        }

        public void SetTint(float saturation, float opacity, bool tween = true)
        {
            float grayscaleColor0 = _baseColor[0].grayscale;
            float grayscaleColor1 = _baseColor[1].grayscale;
            
            var black0 = new Color(grayscaleColor0, grayscaleColor0, grayscaleColor0);
            var black1 = new Color(grayscaleColor1, grayscaleColor1, grayscaleColor1);
            
            // Saturation 0 gives the gray and 1 gives the base color. Red (1,0,0) has grayscale
            // 0.299, so saturation 0.5 gives about (0.65,0.15,0.15). Opacity replaces alpha.
            _legendColor[0].DOColor(Color.Lerp(black0, _baseColor[0], saturation).Alpha(opacity),
                                                      tween ? 0.5f : 0);
            _legendColor[1].DOColor(Color.Lerp(black1, _baseColor[1], saturation).Alpha(opacity),
                                                      tween ? 0.5f : 0);
        }



        public void SetTheme(IUiStyle style)
        {
            _legendText.StyleText(TextType.Regular, style.UiMainFontColor);
        }
    }
}
