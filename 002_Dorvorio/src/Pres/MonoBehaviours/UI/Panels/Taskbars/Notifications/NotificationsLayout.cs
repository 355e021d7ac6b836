using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Notifications
{
    /// <summary>
    /// The user's notification list under the taskbar; it starts hidden.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class NotificationsLayout : MonoBehaviour
    {
        [SerializeField] private Image _background;

        private FadeableElement _fader;
        private FadeableElement Fader => _fader ??= gameObject.EnsureComponent<FadeableElement>();

        public void BaseInit() => Fader.HideImmediate();

        public void SetTheme(IUiStyle style)
        {
            _background.sprite = style.UiElements.FreeWindowFill;
            _background.color = style.UiMedium;
        }
    }
}
