/*
 * Seeds wellbores as point features in the backend and loads them as one layer of a new data
 * source, then checks on the map how they cluster, are labelled, are selected and are hidden.
 * LoadWellbores derives each well's content, loads the source and waits until the content factory
 * has a map object for every id. The tests share the started scene; the layers loaded here stay
 * loaded, and the hiding test turns its layer back on afterwards.
 */
using System;
using System.Linq;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// Map content in the started program: wellbores of a layer drawn with their names as labels,
    /// gathered into a cluster while they lie close on screen and split apart when zoomed in.
    /// </summary>
    [Collection("FrameLoop")]
    public class MapContentTests
    {
        [Fact]
        public void CloseWellboresClusterAndSplitWhenZoomedInWithTheirNamesAsLabels()
        {
            var names = new[] { "7/11-1", "7/11-2", "7/11-3" };
            // A step of 0.002 puts the wells at longitudes 2.3, 2.302 and 2.304 on latitude 56.9,
            // close enough to share a cluster at zoom 9.
            var wells = LoadWellbores(names, 0.002);

            var map = CameraManager.Instance.MapCamera;
            map.RepositionCameraInstantly(wells[1].BoundingBox.CenterWorld);
            // Zoom receives the difference from the current zoom, so the camera ends at zoom 9.
            map.Zoom(9 - map.CameraZoom);
            // The camera's light change event, which refreshes the clusters, comes at most once a second.
            Assert.True(FrameLoop.RunUntil(() => wells.All(w => !w.CanGetVisualizerByClusters), 200));

            // At zoom 17 the same wells lie apart on screen and each gets its own visualizer.
            map.Zoom(17 - map.CameraZoom);
            Assert.True(FrameLoop.RunUntil(() => wells.All(w => w.CanGetVisualizer), 200));
            // Takes the labels of visualizers that belong to these wells only, sorted so they
            // compare with the names array, which is already in order.
            string[] Labels() => UnityEngine.Object.FindObjectsOfType<MapObjectVisualizer>().Where(v => wells.Contains(v.MapObject))
                .Select(v => v.GetComponentInChildren<TMPro.TMP_Text>().text).OrderBy(n => n).ToArray();
            // Waits until all three labels exist before their texts are compared.
            Assert.True(FrameLoop.RunUntil(() => Labels().Length == 3, 200));
            Assert.Equal(names, Labels());
        }

        [Fact]
        public void SelectedWellboresGetTheirDataTypesDrawerInTheSelectionTaskbar()
        {
            // The drawer's title counts the selected wellbores, so two selected wells give
            // "Wellbores (2)".
            var wells = LoadWellbores(new[] { "8/1-1", "8/1-2" }, 0.1);

            SelectionManager.Instance.AddSelection(wells);

            var drawer = UiManager.Instance.Canvases.MainCanvas.MainTaskbar.SelectionTaskbar.GetComponentInChildren<DataTypeOptionsDrawer>();
            Assert.Equal("Wellbores (2)", drawer.GetComponentInChildren<TMPro.TMP_Text>().text);
            SelectionManager.Instance.ClearSelection();
        }

        [Fact]
        public void HidingALayerHidesItsObjects()
        {
            var wells = LoadWellbores(new[] { "9/1-1" }, 0.1);

            // Turning the layer's setting off must deactivate the object and take away its
            // visualizer; the setting is turned back on so that later tests see the layer.
            wells[0].Layer.Settings.IsEnabled = false;

            Assert.True(FrameLoop.RunUntil(() => !wells[0].IsActive && !wells[0].CanGetVisualizer, 200));
            wells[0].Layer.Settings.IsEnabled = true;
        }

        /// <summary>Wellbores seeded in the backend, in a data source's layer loaded as the layers modal loads it.</summary>
        private static MapObject[] LoadWellbores(string[] names, double step)
        {
            var server = MainScene.Started.Server;
            var me = server.Store.FindUser(MainScene.Email);
            // Well i becomes a point at longitude 2.3 + i × step; Derive stores it as the user's
            // wellbore content, and the id is read from the properties of the returned drawing.
            var ids = names.Select((name, i) => Guid.Parse((string)SurfaceEndpoints.Derive(server.Store, me, (JObject)JToken.Parse(
                    "{'type':'Feature','geometry':{'type':'Point','coordinates':[" + (2.3 + i * step) + ",56.9]},'properties':{'Name':'" + name + "','Type':'EXPLORATION','TD':3000,'PlotSymbol':1}}"),
                "NpdWellbore", "NpdWellbore", "NpdWellbore", ("", "test", ""), p => p)["properties"]["ContentId"])).ToList();
            MainScene.Started.LoadSource("Wells", "Wells", new DataTypeInfoDto("Wellbore", "MapObject", "Wellbore"), ids);
            // The objects exist only after the source loads, so the wait runs until every id
            // resolves.
            Assert.True(FrameLoop.RunUntil(() => ids.All(id => ContentManager.Instance.ContentFactory.FindMapObject(id) != null), 1000));
            return ids.Select(id => ContentManager.Instance.ContentFactory.FindMapObject(id)).ToArray();
        }
    }
}
