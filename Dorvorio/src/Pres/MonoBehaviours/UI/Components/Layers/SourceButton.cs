/*
 * A button that shows where a data source comes from, as its logo or, when no logo is given, as a
 * text label, styled from the current theme.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class SourceButton : MonoBehaviour
    {
        [SerializeField] private Image _bg;
        [SerializeField] private ImageFitter _logo;
        [SerializeField] private TMP_Text _sourceLabel;

        public void Init(string source, Sprite logo)
        {
            _logo.Sprite = logo;
            _sourceLabel.text = source;

            // Exactly one of the logo and the label is visible.
            _logo.gameObject.SetActive(logo != null);
            _sourceLabel.gameObject.SetActive(logo == null);
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            // The background is translucent behind a logo and full UiLight behind text; it reads
            // the logo's active state, so Init must set visibility first.
            _bg.color = _logo.gameObject.activeSelf ? style.UiLight.Alpha(0.2f) : style.UiLight;
            _sourceLabel.StyleText();
        }
    }
}
