using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Notifications
{
    /// <summary>
    /// The user's notification list under the taskbar, one row per unread notification with its
    /// message; it starts hidden and shows when there are any.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class NotificationsLayout : MonoBehaviour
    {
        private const int MaxNotifications = 20;

        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _notificationRowPrefab;

        private FadeableElement _fader;
        private FadeableElement Fader => _fader ??= gameObject.EnsureComponent<FadeableElement>();

        public void BaseInit()
        {
            Fader.HideImmediate();
            SessionManager.Instance.WebClient.GetUserNotifications(MaxNotifications, OnGotNotifications);
        }

        public void SetTheme(IUiStyle style)
        {
            _background.sprite = style.UiElements.FreeWindowFill;
            _background.color = style.UiMedium;
        }

        /// <summary>
        /// The reply is a page of the user's notifications (result.items), newest first.
        /// </summary>
        private void OnGotNotifications(HTTPRequest req, HTTPResponse res)
        {
            if (!res.IsNonNullAndSuccess())
            {
                Debug.LogWarning("Failed loading notifications. " + res.FormatMessage());
                return;
            }

            foreach (var dto in JObject.Parse(res.DataAsText)["result"]["items"].ToObject<NotificationDataDto[]>())
            {
                var notification = new NotificationData(dto);
                if (notification.IsRead) continue;
                Fader.Show();
                Instantiate(_notificationRowPrefab, transform).text = notification.Message;
            }
        }
    }
}
