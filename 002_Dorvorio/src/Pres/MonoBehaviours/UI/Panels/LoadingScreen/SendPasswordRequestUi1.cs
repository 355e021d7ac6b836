using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.LoadingScreen
{
    /// <summary>
    /// Password reset page beside the sign-in page. The client has no call that sends a reset
    /// request, so the page holds its texts and a way back to the sign-in page.
    /// </summary>
    public class SendPasswordRequestUi1 : MonoBehaviour
    {
        [SerializeField] private Button _backButton;
        [SerializeField] private TMP_Text[] _texts;

        public void Init(LoadingScreenCanvas canvas)
        {
            _backButton.onClick.AddListener(() => canvas.SetLoginPage(LoadingScreenCanvas.LoginPage.Login));
        }

        public void SetTheme(IUiStyle style)
        {
            _backButton.StyleSelectable(style, DropdownStyle.Regular);
            foreach (var t in _texts)
            {
                t.StyleText(TextType.Regular);
            }
        }
    }
}
