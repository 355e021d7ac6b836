/*
 * Attribution modal that lists data providers, each shown by a DataProviderAttributionPrefab. Init
 * applies the current theme to the modal's text and logo backgrounds, then initialises every
 * provider entry, which wires its link button. SetTheme chooses the dark or the white logo
 * backgrounds from the brightness of the theme's UiDark color.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Attributions
{
    using UnityEngine;

    public class AttributionsModal : ModalBase
    {
        [SerializeField]
        private DataProviderAttributionPrefab[] _attributionPrefabs;

        [SerializeField, Space(10)] 
        private TMPro.TMP_Text[] _headers;
        [SerializeField]
        private TMPro.TMP_Text[] _subHeaders;
        [SerializeField]
        private TMPro.TMP_Text[] _text;
        [SerializeField]
        private Image[] _darkLogoBg;
        [SerializeField]
        private Image[] _whiteLogoBg;

        public override string ModalHeader => "Attributions";
        public override Vector2 ModalSize => new Vector2(820, 415);

        public override void Init()
        {
            SetTheme(ApplicationSettings.Theme.UiStyle);

            foreach (var attributionPrefab in _attributionPrefabs)
                attributionPrefab.Init();
        }

        public override void SetTheme(IUiStyle style)
        {
            foreach (var attributionPrefab in _attributionPrefabs) 
                attributionPrefab.SetTheme(style);

            foreach (var header in _headers) 
                header.StyleText(TextType.Header3);

            foreach (var subHeader in _subHeaders)
            {
                subHeader.StyleText(TextType.Regular);
                // Set after StyleText so that the blue replaces any color the text style applied.
                subHeader.color = style.UiBlue;
            }
                

            foreach (var text in _text) 
                text.StyleText(TextType.Regular);

            {
                // A UiDark grayscale below 0.4 enables only the white backgrounds, and any other
                // value enables only the black ones, so exactly one set is visible. For example, a
                // UiDark with grayscale 0.1 shows the white set.
                var isLightMode = style.UiDark.grayscale < 0.4f;
                foreach (var logo in _darkLogoBg)
                {
                    logo.enabled = !isLightMode;
                    logo.color = Color.black;
                }
                foreach (var logo in _whiteLogoBg)
                {
                    logo.enabled = isLightMode;
                    logo.color = Color.white;
                }
            }
        }
    }
}
