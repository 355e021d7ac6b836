/*
 * Writes three sharing notifications for the user into the backend store, marking the first one
 * read before the other two are added. It then initialises the main canvas' notification layout
 * and checks that the layout fades in with one text row per unread notification.
 */
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The main canvas' notification list in the started program, filled from the user's unread
    /// notifications in the backend and shown.
    /// </summary>
    [Collection("FrameLoop")]
    public class NotificationsLayoutTests
    {
        [Fact]
        public void TheUsersUnreadNotificationsAreShownOneRowEach()
        {
            var main = MainScene.Started;
            var me = main.Server.Store.FindUser(MainScene.Email);
            main.Server.Store.Notify(me, "cid@example.com shared content with you.", new JObject());
            // Because it is marked read here, the first notification must not appear among the
            // rows.
            main.Server.Store.MarkRead(me, null);
            main.Server.Store.Notify(me, "ann@example.com shared content with you.", new JObject());
            main.Server.Store.Notify(me, "bob@example.com shared content with you.", new JObject());
            var layout = UiManager.Instance.Canvases.MainCanvas.Notifications;

            layout.BaseInit();

            // The layout counts as shown once its canvas group is fully opaque.
            Assert.True(FrameLoop.RunUntil(() => layout.GetComponent<CanvasGroup>().alpha == 1f, 500));
            // The rows are sorted so the comparison does not depend on their display order.
            Assert.Equal(new[] { "ann@example.com shared content with you.", "bob@example.com shared content with you." },
                layout.GetComponentsInChildren<TMP_Text>().Select(t => t.text).OrderBy(t => t));
        }
    }
}
