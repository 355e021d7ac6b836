/*
 * Opens the Users panel through the Windows menu and its options popup. It then checks that the
 * panel has one item per user of the signed-in user's tenant, and that the signed-in email appears
 * exactly once.
 */
using System.Linq;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel;
using Dorvorio.Tests.TestSupport;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The Users panel of the started program, opened from the Windows menu: the signed-in user first,
    /// then the tenant's other users.
    /// </summary>
    [Collection("FrameLoop")]
    public class UserPanelTests
    {
        [Fact]
        public void TheUsersPanelListsEachUserOfTheTenantOnce()
        {
            var store = MainScene.Started.Server.Store;
            var me = store.FindUser(MainScene.Email);
            // The panel is closed first, so the menu click is what opens it, whatever state
            // earlier tests left behind.
            MainPanels.SetOpen<UserPanel>(false);

            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Windows/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Users/_buttonRow/_button"));
            var panel = MainPanels.GetPanel<UserPanel>();

            // The item count must equal the number of store users that share the signed-in user's
            // tenant; a duplicated or a missing user changes the count.
            Assert.True(FrameLoop.RunUntil(() => panel.GetComponentsInChildren<UserItemPrefab>().Length == store.Users.Count(u => u.TenantId == me.TenantId), 500));
            // Assert.Single with a predicate fails if no text, or more than one text, shows the
            // signed-in email.
            Assert.Single(panel.GetComponentsInChildren<TMP_Text>(), t => t.text == MainScene.Email);
        }
    }
}
