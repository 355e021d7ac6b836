/*
 * Shows a warning panel about the installed .NET version, with a button that opens a how-to web
 * page. Init must run before the panel is shown, because it attaches the button's URL handler and
 * applies the current theme's sprites, colors and fonts. LoadingScreenCanvas calls Init and
 * activates the panel only when its version check fails on a Windows player.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.WebGlUtils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    public class DotNetWarningUi : MonoBehaviour
    {
        [SerializeField] private Image BackgroundImage;
        [SerializeField] private Image WarningIcon;
        [SerializeField] private TMP_Text Header;
        [SerializeField] private TMP_Text WarningText;
        [SerializeField] private Button OpenWebpageButton;


        public void Init()
        {
            OpenWebpageButton.OpenURLOnClick(DorvorioConstants.DorvorioDotNetVersionHowToPage);

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        private void SetTheme(IUiStyle style)
        {
            BackgroundImage.sprite = style.UiElements.FreeWindowFill;
            BackgroundImage.color = style.UiMedium;

            WarningIcon.sprite = style.UiIcons.Warning;
            WarningIcon.color = style.UiOrange;

            Header.font = style.MediumUiFontTmp;
            Header.color = style.UiOrange;

            WarningText.color = style.UiMainFontColor;
            WarningText.StyleText(TextType.Regular);
        }

    }
}
