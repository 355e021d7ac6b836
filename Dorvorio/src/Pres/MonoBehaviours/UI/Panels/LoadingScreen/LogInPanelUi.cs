using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.LoadingScreen
{
    /// <summary>
    /// Sign-in page: email, password and the sign-in button, and the tenant's external sign-in
    /// once the tenant is known to have one. A refused sign-in shows its message and leaves the
    /// page up for another try.
    /// </summary>
    public class LogInPanelUi : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _emailInput;
        [SerializeField] private TMP_InputField _passwordInput;
        [SerializeField] private Button _signInButton;
        [SerializeField] private Button _forgotPasswordButton;
        [SerializeField] private Button _azureSignInButton;
        [SerializeField] private TMP_Text _errorText;
        [SerializeField] private TMP_Text[] _texts;

        public void Init(LoadingScreenCanvas canvas)
        {
            _errorText.text = "";
            _passwordInput.contentType = TMP_InputField.ContentType.Password;

            _signInButton.onClick.AddListener(SignIn);
            _forgotPasswordButton.onClick.AddListener(() => canvas.SetLoginPage(LoadingScreenCanvas.LoginPage.ResetPassword));

            SessionManager.Instance.OnSignInFailed += ShowError;

            var azureAd = SessionManager.Instance.AzureAD;
            _azureSignInButton.gameObject.SetActive(false);
            _azureSignInButton.onClick.AddListener(azureAd.LoginWithAzureAD);
            azureAd.OnHasAuthProvider += () => _azureSignInButton.gameObject.SetActive(true);
            azureAd.OnAuthFailed += ShowError;
        }

        public void SetTheme(IUiStyle style)
        {
            _signInButton.StyleSelectable(style, DropdownStyle.Regular);
            _forgotPasswordButton.SetSelectableColors(SelectableStyle.Icon);
            _azureSignInButton.StyleSelectable(style, DropdownStyle.Regular);
            _errorText.StyleText(TextType.Regular);
            _errorText.color = style.UiRed;
            foreach (var t in _texts)
            {
                t.StyleText(TextType.Regular);
            }
        }

        private void SignIn()
        {
            // The button stays off while the server answers, so one sign-in runs at a time.
            _errorText.text = "";
            _signInButton.interactable = false;
            SessionManager.Instance.SignIn(_emailInput.text, _passwordInput.text);
        }

        private void ShowError(string message)
        {
            _errorText.text = message;
            _signInButton.interactable = true;
        }
    }
}
