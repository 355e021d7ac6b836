/*
 * Builds two wellbores, each as a GeoJSON feature file in a fresh temporary folder that is given
 * to the server's Seed. Each wellbore gets a wellpath file, only the first gets a CPI log file,
 * and a data source is added whose single sublayer lists both ids. The data source is loaded, and
 * the test waits until ContentManager holds both wellbores. It then selects them and clicks the
 * selection taskbar's well view option, which should yield one WellpathViewer per wellbore with
 * its path drawn and the CPI log shown only on the first. A second click checks that no viewer is
 * duplicated. The camera is put back in map view and the selection cleared before the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The well view opened from the selection taskbar on two seeded wellbores of a data source,
    /// with their wellpaths and one CPI log uploaded as the studio uploads them.
    /// </summary>
    [Collection("FrameLoop")]
    public class WellViewTests
    {
        [Fact]
        public void OpenInWellViewShowsTheSelectedWellboresWithTheirPathsAndTheCpiLogOnItsWellbore()
        {
            var main = MainScene.Started;
            var store = main.Server.Store;
            // A new temporary folder per run means only these two feature files are seeded.
            var seed = Directory.CreateTempSubdirectory("dorvorio-wells").FullName;
            var ids = new List<Guid> { Guid.NewGuid(), Guid.NewGuid() };
            var names = new[] { "25/8-4", "25/8-5" };
            for (var i = 0; i < 2; i++)
            {
                // Each file's ContentId is the matching entry of ids, which is how the sublayer's
                // id list finds the seeded wellbores.
                File.WriteAllText(Path.Combine(seed, i + ".json"), "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Point\",\"coordinates\":[2.5,59.5]},\"properties\":" +
                    "{\"ContentType\":\"NpdWellbore\",\"DataType\":\"NpdWellbore\",\"Name\":\"" + names[i] + "\",\"ContentId\":\"" + ids[i] + "\",\"Type\":\"EXPLORATION\",\"TD\":\"2000\",\"PlotSymbol\":\"1\"}}");
            }
            main.Server.Seed(seed);
            // Zip pairs each id with its name; the three MD X Y Z rows are why each viewer's path
            // line is later expected to have 3 positions.
            foreach (var (id, name) in ids.Zip(names))
                store.PutFile(id, "WellpathRawData.dev", System.Text.Encoding.UTF8.GetBytes("# WELL NAME: " + name +
                    "\n# WELL KB: 25\nMD X Y Z\n0 456000 6500000 25\n1000 456010 6500020 -974.5\n2000 456050 6500080 -1970\n"));
            // Only the first wellbore gets a LAS file; its two data rows under ~A give two
            // samples, hence the 2 positions expected on its CPI log line.
            store.PutFile(ids[0], "CpiRawData.las", System.Text.Encoding.UTF8.GetBytes("~Well INFORMATION\n NULL.   -999.25 : NULL VALUE\n WELL.   25/8-4 : WELL\n" +
                "~Curve INFORMATION\n DEPT.M     : DEPTH\n PHIE.V/V   : POROSITY\n~A  DEPT  PHIE\n1500.0  0.21\n1501.0  0.25\n"));
            var source = Guid.NewGuid();
            store.EnsureContent(source, "DataSource", store.FindUser(MainScene.Email));
            // The sublayer's last argument is the id list, which ties both seeded wellbores to
            // this data source.
            store.PutCosmos(source, "DataSource.json", JObject.FromObject(new DataSourceDto(source, "Wells", "", DateTime.UtcNow, new List<SubLayerDto>
            {
                new SubLayerDto(Guid.NewGuid(), "Wellbores", "", new DataTypeInfoDto("Wellbore", "MapObject", "NpdWellbore"), null, ids)
            })));

            Singleton<DataManager>.Instance.LoadDataSourceFromId(source);
            DataTypeContent content = null;
            // The lambda assigns content through out and retries each frame until both ids
            // resolve, up to 500 frames.
            Assert.True(FrameLoop.RunUntil(() => ContentManager.Instance.TryGetDataTypeContent(DataType.Wellbore, out content) && ids.All(id => content.FindById(id) != null), 500));
            // A wellbore's own menu offers the well view, which its constructor sets after the base one's.
            Assert.Contains(content.FindById(ids[0]).AllOptions, o => o.Label == "Well view");
            SelectionManager.Instance.AddSelection(ids.Select(content.FindById));
            // The drawer's option objects are named by their labels, so this path depends on the
            // label "Open in Well view".
            var open = "MainCanvasPrefab(Clone)/MainTaskbar/SelectionTaskbar/_selectionActionDrawersContainer/DataTypeOptionsDrawerPrefab(Clone)/_drawer/_options/Open in Well view/_buttonRow/_button";
            Commands.Click(Commands.Find(open));

            WellpathViewer[] viewers = null;
            // Viewers are found again each frame and sorted by name, so viewers[0] is the first
            // name in names, the wellbore with the CPI log; the wait also needs the camera to be
            // in wellbore view.
            Assert.True(FrameLoop.RunUntil(() => (viewers = UnityEngine.Object.FindObjectsOfType<WellpathViewer>().OrderBy(v => v.name).ToArray())
                .All(v => v.GetComponent<LineRenderer>().positionCount == 3) && viewers[0].CpiLog.HasPhie && CameraManager.Instance.CurrentViewType == ViewType.Wellbore, 500));
            Assert.Equal(names, viewers.Select(v => v.name));
            Assert.True(viewers[0].transform.Find("CPI log").gameObject.activeSelf);
            Assert.Equal(2, viewers[0].transform.Find("CPI log").GetComponent<LineRenderer>().positionCount);
            Assert.False(viewers[1].transform.Find("CPI log").gameObject.activeSelf);

            // Opening them again in the well view adds no second viewer.
            Commands.Click(Commands.Find(open));
            // After two more frames the count must still be 2, one viewer per selected wellbore.
            FrameLoop.Run(2);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<WellpathViewer>().Length);
            // The camera switch must finish before map view is forced, then the wait confirms the
            // map view is current.
            Assert.True(FrameLoop.RunUntil(() => !CameraManager.Instance.InCameraSwitchTransition, 200));
            CameraManager.Instance.ForceEnterMapView();
            SelectionManager.Instance.ClearSelection();
            Assert.True(FrameLoop.RunUntil(() => CameraManager.Instance.CurrentViewType == ViewType.Map, 200));
        }
    }
}
