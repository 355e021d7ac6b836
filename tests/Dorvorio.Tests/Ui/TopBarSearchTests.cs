/*
 * Creates one prospect feature through SurfaceEndpoints.Derive and loads it as a data source. It
 * then types into the top bar search, clicks the hit, and after the camera flight checks the zoom
 * range. It also checks that both corners of the polygon's bounding box project inside the screen.
 */
using System;
using System.Linq;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The top bar's search in the started program: a hit, clicked, flies the map to it.
    /// </summary>
    [Collection("FrameLoop")]
    public class TopBarSearchTests
    {
        /// <summary>
        /// Scene path prefix of the search box; the input, the results table and each result row
        /// lie under it.
        /// </summary>
        private const string Search = "MainCanvasPrefab(Clone)/MainTaskbar/Search/";

        [Fact]
        public void AHitFliesToAZoomThatShowsItWhole()
        {
            var main = MainScene.Started;
            // The polygon spans longitude 1.0 to 1.34 and latitude 57.0 to 57.18. JToken.Parse
            // accepts the single-quoted JSON.
            var feature = (JObject)JToken.Parse("{'type':'Feature','geometry':{'type':'Polygon','coordinates':[[[1.0,57.0],[1.34,57.0],[1.34,57.18],[1.0,57.18],[1.0,57.0]]]},"
                                                + "'properties':{'Name':'Wide Prospect','Type':'Prospect','Play':'Jurassic'}}");
            // Derive returns the stored feature, and the ContentId in its properties is the id the
            // data source must list.
            var id = Guid.Parse((string)SurfaceEndpoints.Derive(main.Server.Store, main.Server.Store.FindUser(MainScene.Email), feature,
                "Prospect", "Prospect", "NpdProspect", ("", "test", ""), p => p)["properties"]["ContentId"]);
            main.LoadSource("Prospects", "Prospects", new DataTypeInfoDto("Prospect", "MapObject", "Prospect"), new() { id });
            Assert.True(FrameLoop.RunUntil(() => ContentManager.Instance.FindMapObject(id) != null, 1000));

            Commands.Type(Commands.Find(Search + "_inputFieldRow/_inputField"), "Wide");
            // Twenty frames let the search produce its results; each result row is named after the
            // feature's Name property.
            FrameLoop.Run(20);
            Commands.Click(Commands.Find(Search + "_resultsTableView/Wide Prospect/_buttonRow/_button"));
            // 150 frames give the camera flight time to finish before the view is measured.
            FrameLoop.Run(150);

            var map = CameraManager.Instance.MapCamera;
            Assert.InRange(map.CameraZoom, 1f, 11.9f);
            // The corners are given as (latitude, longitude) to match the order Vector2d takes
            // here.
            foreach (var (lat, lon) in new[] { (57.0, 1.0), (57.18, 1.34) })
            {
                var corner = map.Camera.WorldToScreenPoint(MapManager.Instance.GeoToWorldPosition(new Mapbox.Utils.Vector2d(lat, lon)));
                // Both projected corners must lie within the screen's pixel bounds, which means
                // the whole polygon is in view at the reached zoom.
                Assert.InRange(corner.x, 0, Screen.width);
                Assert.InRange(corner.y, 0, Screen.height);
            }
        }
    }
}
