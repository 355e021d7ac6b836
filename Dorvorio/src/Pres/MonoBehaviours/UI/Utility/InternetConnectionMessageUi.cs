/*
 * Shows a connection-lost banner driven by NetworkHandler events. BaseInit sets the text and hides
 * the banner at once. It then fades the banner in when the connection is lost, fades it out on
 * reconnection and rewrites the text on each countdown tick. SetTheme colours it.
 */
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Message shown while the connection is lost, with the seconds until the next check; it hides
    /// when the connection is back.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class InternetConnectionMessageUi : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _message;

        private FadeableElement _fader;
        private FadeableElement Fader => _fader ??= gameObject.EnsureComponent<FadeableElement>();

        public void BaseInit()
        {
            _message.text = "No internet connection";
            Fader.HideImmediate();

            // The handlers are anonymous lambdas that are never removed, so each further BaseInit
            // call adds another full set.
            NetworkHandler.OnConnectionLost += () => Fader.Show();
            NetworkHandler.OnReconnected += () => Fader.Hide();
            // Seconds round up, so a countdown of 4.2 shows as 5 s.
            NetworkHandler.ReconnectCountdown.OnChanged += seconds =>
                _message.text = $"No internet connection. Retrying in {Mathf.CeilToInt(seconds)} s";
        }

        public void SetTheme(IUiStyle style)
        {
            _background.color = style.UiRed;
            _message.StyleText(TextType.Regular, style.UiMainFontColor);
        }
    }
}
