/*
 * Configures one ruler label: sets its text, shows the border that matches the side's axis, and
 * sizes and rotates the text for the strip it sits in.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.RulerFrame
{
    public class MapRulerSectionText : MonoBehaviour
    {
        private RectTransform _rectTr;

        [SerializeField]
        private TMP_Text _text;
        [SerializeField]
        private Image _latBorder;
        [SerializeField]
        private Image _longBorder;
     
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());

        /// <summary>
        /// Runs on a pooled instance at every use, so each setting is reset every time. Left labels
        /// turn 90 degrees; right labels turn -90 and shift right by the ruler width; top and
        /// bottom stay unrotated. Returns itself so the call chains off the pool's Get.
        /// </summary>
        public MapRulerSectionText Init(string text, Alignment side) {
            _text.text = text;
            
            var axis = side.GetAxis();

            _latBorder.gameObject.SetActive(axis == AlignmentAxis.Horizontal);
            _longBorder.gameObject.SetActive(axis == AlignmentAxis.Vertical);
            var rectTr = _text.rectTransform;
            rectTr.sizeDelta = new Vector2(100, MapRulerFrame.RulerSize);

            switch (side) {
                case Alignment.Top:
                case Alignment.Bottom:
                    rectTr.localEulerAngles = Vector3.zero;
                    rectTr.anchoredPosition = Vector2.zero;
                    break;
                case Alignment.Left:
                    rectTr.localEulerAngles =  Vector3.forward * 90;
                    rectTr.anchoredPosition = Vector2.zero;
                    break;
                case Alignment.Right:
                    rectTr.localEulerAngles = Vector3.forward * -90;
                    rectTr.anchoredPosition = Vector2.right * MapRulerFrame.RulerSize;
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(side), side, null);
            }
            
            return this;
        }

        public void SetTheme(IUiStyle style) {
            _text.StyleText(TextType.Regular);
            foreach (var image in new[] { _latBorder, _longBorder}) {
                // Both borders take the icon color blended 20% toward the dark UI color; the style
                // is not used for the text, which gets the regular text style.
                image.color = Color.Lerp(style.IconColor, style.UiDark, .2f);
            }
        }
    }
}
