/*
 * Seeds a second user in the signed-in user's tenant and two data sources owned by the signed-in
 * user straight into the server's store, then loads only one of them into the DataManager and
 * opens the layers modal. The Share popup is driven by clicking objects found by their paths in
 * the scene. After Apply, the test waits until the store holds a permission linking that source's
 * content id to the second user's id. It then turns the tenant's permissions on and checks which
 * of the two sources that user can see. All waiting is done by advancing frames with FrameLoop.Run
 * or RunUntil, each with a frame limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The Share popup of a data source in the layers modal, in the started program: Add on a second
    /// user of the tenant and Apply let that user see the source once the tenant's content
    /// permissions are on, and not a source left unshared.
    /// </summary>
    [Collection("FrameLoop")]
    public class SharePopupTests
    {
        [Fact]
        public void ADataSourceSharedWithASecondUserIsSeenByThemAndAnUnsharedOneIsNot()
        {
            var store = MainScene.Started.Server.Store;
            var me = store.FindUser(MainScene.Email);
            // The id is the store's user count plus one, so it is 2 when only the signed-in user
            // exists; the tenant id and name are copied so the new user belongs to the same
            // tenant.
            var ann = new User { Id = store.Users.Count + 1, Email = "ann@example.com", Password = "secret", TenantId = me.TenantId, TenantName = me.TenantName, Name = "Ann" };
            store.Users.Add(ann);
            // Creates a content entry owned by the signed-in user and its DataSource.json with no
            // sublayers, so the two sources differ only by name.
            Guid Source(string name)
            {
                var id = Guid.NewGuid();
                store.EnsureContent(id, "DataSource", me);
                store.PutCosmos(id, "DataSource.json", JObject.FromObject(new DataSourceDto(id, name, "", DateTime.UtcNow, new List<SubLayerDto>())));
                return id;
            }
            var shared = Source("Share source");
            var kept = Source("Kept source");
            Singleton<DataManager>.Instance.LoadDataSourceFromId(shared);
            // Only the shared source is loaded; the wait ends once its permissions are loaded, up
            // to 500 frames.
            Assert.True(FrameLoop.RunUntil(() => Singleton<DataManager>.Instance.DataSources.FirstOrDefault(s => s.ContentId == shared)?.PermissionLoader.HasPermissionsLoaded == true, 500));
            var modals = UiManager.Instance.Canvases.MainCanvas.ModalsContainer;
            modals.Open<LayersModal>();
            FrameLoop.Run(10);

            var popups = "MainCanvasPrefab(Clone)/PopupsContainer/";
            // The layer row is found by the data source's name, "Share source", which is the row
            // object's name in the layout.
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_LayersModal(Clone)/_layersLayout/_content/Share source/_menuButtonRow/_menuButton"));
            FrameLoop.Run(2);
            Commands.Click(Commands.Find(popups + "_popupPrefabs_OptionsPopup(Clone)/Share/_trigger"));
            var share = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<SharePopup>();
            // The rows follow the tenant's users as the popup asks for them (a list loaded before may lack the second user).
            Assert.True(FrameLoop.RunUntil(() => share.GetComponentsInChildren<TMP_Text>().Any(t => t.text == ann.Email), 500));
            var rows = popups + "_popupPrefabs_SharePopup(Clone)/_shareInterface/";
            Commands.Click(Commands.Find(rows + "_rowsContent/_userRowPrefab(Clone)/_addButtonRow/_addButton"));
            Commands.Click(Commands.Find(rows + "_applyButtonRow/_applyButton"));
            // Permission records are matched by the Guid's string form and by the second user's
            // numeric id, so this turns true only once Apply's change has reached the store.
            Assert.True(FrameLoop.RunUntil(() => store.Permissions(p => (string)p["contentId"] == shared.ToString() && (int)p["ownerId"] == ann.Id).Any(), 500));
            share.Hide();
            modals.CloseModal();

            // Turning permissions on is undone in finally, so the tenant is left with permissions
            // off even when an assertion fails.
            store.SetPermissionsEnabled(me.TenantId, true);
            try
            {
                Assert.True(store.Visible(store.GetContent(shared), ann));
                Assert.False(store.Visible(store.GetContent(kept), ann));
            }
            finally
            {
                store.SetPermissionsEnabled(me.TenantId, false);
            }
        }
    }
}
