/*
 * Starts the in-process ApiServerApp on a free local port, points every base URL at it and signs
 * in. It then drives PortfolioManager.SaveScenario and GetScenarios through their callbacks. Both
 * calls complete asynchronously, so each one is followed by FrameLoop.RunUntil, with a 2000 ms
 * limit, until its callback has fired. The scenario read back is compared with the saved settings:
 * the asset, its hierarchy item and the selected ownership companies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Portfolio;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Portfolio
{
    /// <summary>
    /// A portfolio view saved as a scenario and loaded back from the backend.
    /// </summary>
    [Collection("FrameLoop")]
    public class ScenarioTests
    {
        [Fact]
        public void SavedScenarioLoadsBackWithItsAssetsHierarchyAndOwnership()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-scenario").FullName);
            // Port 0 lets the server take any free port, and its BaseUrl is read afterwards. The
            // last argument seeds one user as email:password:tenant, and `using var` stops the
            // server when the test ends.
            using var server = ApiServerApp.Start("http://127.0.0.1:0", null, "ada@example.com:secret:Dorvorio");
            // The production, beta and dev URLs all point here, so the client reaches this server
            // whatever the current build type is.
            DorvorioConstants.ProdBaseUrl = DorvorioConstants.BetaBaseUrl = DorvorioConstants.DevBaseUrl = server.BaseUrl + "/";
            new GameObject("Managers");
            SessionManager.Instance.SignIn("ada@example.com", "secret");
            // The test waits until user info has arrived, so the user is signed in before anything
            // is saved.
            Assert.True(FrameLoop.RunUntil(() => SessionManager.Instance.CurrentUserInfo != null, 2000));
            var fieldId = Guid.NewGuid();
            var asset = new MapObjectIdentifier("JOHAN SVERDRUP", fieldId, "NpdField", DataType.Field);
            // The settings hold one field asset, one expanded asset-hierarchy item at 80 percent
            // risking, and an ownership selection from source NPD.
            var settings = new PortfolioViewSettings(new IMapObjectIdentifier[] { asset },
                new HierarchySettings(new Dictionary<HierarchyType, HierarchyItemSettings[]>
                {
                    { HierarchyType.Asset, new[] { new HierarchyItemSettings { IsAsset = true, IsExpanded = true, AssetId = asset, RiskingPercentage = 80 } } }
                }),
                new OwnershipSettings("NPD", new[] { "Equinor Energy AS" }));
            var manager = new PortfolioManager();
            // Stays null until the save callback reports success or failure.
            bool? saved = null;

            manager.SaveScenario("Base case", "Sverdrup only", settings, ok => saved = ok);
            Assert.True(FrameLoop.RunUntil(() => saved.HasValue, 2000));
            Assert.True(saved);

            Scenario[] loaded = null;
            // A failed fetch becomes an empty array, so the wait still ends and Assert.Single then
            // fails instead of the wait timing out.
            manager.GetScenarios((scenarios, ok) => loaded = ok ? scenarios : Array.Empty<Scenario>());
            Assert.True(FrameLoop.RunUntil(() => loaded != null, 2000));

            var scenario = Assert.Single(loaded);
            Assert.Equal("Base case", scenario.Name);
            Assert.Equal("Sverdrup only", scenario.Description);
            var loadedAsset = Assert.Single(scenario.Settings.Assets);
            // The asset's content id, name and data type must all survive the round trip.
            Assert.Equal((fieldId, "JOHAN SVERDRUP", DataType.Field), (loadedAsset.ContentId, loadedAsset.NameRef, loadedAsset.DataType));
            var item = Assert.Single(scenario.Settings.Hierarchy.Hierarchy[HierarchyType.Asset]);
            // The hierarchy item keeps its expanded flag, its risking percentage and the asset it
            // points to.
            Assert.Equal((true, 80f, fieldId), (item.IsExpanded, item.RiskingPercentage, item.AssetId.ContentId));
            Assert.Equal(new[] { "Equinor Energy AS" }, scenario.Settings.Ownership.SelectedCompanies);
        }
    }
}
