/*
 * Handles the password reset form in two chained requests. The first looks up the tenant id for
 * the typed email, and only if that succeeds is a reset code sent with it. Each outcome is written
 * to the message text. Init wires the send button and a back button that switches the canvas to
 * the login page.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.LoadingScreen
{
    /// <summary>
    /// Password reset page beside the sign-in page: it finds the email's tenant and asks the
    /// server to mail a reset link, and its back button returns to the sign-in page.
    /// </summary>
    public class SendPasswordRequestUi : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _emailInput;
        [SerializeField] private Button _sendButton;
        [SerializeField] private Button _backButton;
        [SerializeField] private TMP_Text _messageText;
        [SerializeField] private TMP_Text[] _texts;

        public void Init(LoadingScreenCanvas canvas)
        {
            _messageText.text = "";
            _sendButton.onClick.AddListener(SendRequest);
            // The canvas is captured here, so the back button always returns to the login page of
            // the canvas passed to Init.
            _backButton.onClick.AddListener(() => canvas.SetLoginPage(LoadingScreenCanvas.LoginPage.Login));
        }

        public void SetTheme(IUiStyle style)
        {
            _sendButton.StyleSelectable(style, DropdownStyle.Regular);
            _backButton.StyleSelectable(style, DropdownStyle.Regular);
            _messageText.StyleText(TextType.Regular);
            foreach (var t in _texts)
            {
                t.StyleText(TextType.Regular);
            }
        }

        private void SendRequest()
        {
            // The email is read once per click and captured by both callbacks, so the messages
            // name the address that was actually sent.
            var email = _emailInput.text;
            var client = SessionManager.Instance.WebClient;
            client.GetUserTenantId(email, (request, response) =>
            {
                // A null or failed lookup is reported as no account, and no reset is sent.
                if (!response.IsNonNullAndSuccess())
                {
                    _messageText.text = $"No account was found for {email}.";
                    return;
                }

                // This expects a body shaped like {"result":{"tenantId":N}} and reads N as an int.
                var tenantId = (int)JObject.Parse(response.DataAsText)["result"]["tenantId"];
                // The reset outcome replaces the message. On failure, the server's formatted
                // message is appended.
                client.SendPasswordResetCode(email, tenantId, (req, res) => _messageText.text = res.IsNonNullAndSuccess()
                    ? $"A link to set a new password has been sent to {email}."
                    : $"The reset request failed. {res.FormatMessage()}");
            });
        }
    }
}
