/*
 * Seeds the backend with two licence features, a BD Book licence data document for each, and a
 * data source whose single layer lists both licences. It then loads the licence data and the
 * source, and opens each licence's modal through its map object's labelled action. The seed files
 * must all be written before Seed, and the map objects appear only after loading, so the test
 * waits for each action. Each modal must show the licence name and an ownership pie, and it is
 * closed before the next licence.
 */
using System;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Utils;
using Dorvorio.Tests.TestSupport;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// Two seeded licences with their BD Book licence data, loaded from a seeded data source: each
    /// one's "JALLATOR BD Book" opens the licence data modal with its name and its licensees' shares.
    /// </summary>
    [Collection("FrameLoop")]
    public class LicenceDataModalTests
    {
        /// <summary>
        /// Path of the licence data modal in the hierarchy; its name label and ownership graph are
        /// found under it.
        /// </summary>
        private const string Modal = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_QuanorennLicenceDataModal(Clone)/";

        [Fact]
        public void EachLicencesBdBookOpensTheModalWithItsLicensees()
        {
            var main = MainScene.Started;
            var seed = Directory.CreateTempSubdirectory("dorvorio-licences").FullName;
            var source = Guid.NewGuid();
            // PL901 has two licensees with shares of 60 and 40, and PL902 has one licensee with
            // 100.
            var licences = new[] { ("PL901", Guid.NewGuid(), new[] { "Equinor", "Petoro" }, new[] { 60, 40 }), ("PL902", Guid.NewGuid(), new[] { "OKEA" }, new[] { 100 }) };
            foreach (var (name, id, owners, shares) in licences)
            {
                // The ring [2,60], [3,60], [3,61], [2,60] closes on its first point; both licences
                // share this shape.
                File.WriteAllText(Path.Combine(seed, name + ".json"), $@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[2,60],[3,60],[3,61],[2,60]]]}},
                    ""properties"":{{""ContentType"":""NpdLicence"",""DataType"":""NpdLicence"",""Name"":""{name}"",""ContentId"":""{id}""}}}}");
                // Each owner gets an NpdName with " AS" appended and a QuanorenName without it;
                // the pie check expects the plain names, so the pie is labelled from QuanorenName.
                var ownership = string.Join(",", owners.Select((o, i) => $@"{{""NpdName"":""{o} AS"",""QuanorenName"":""{o}"",""CompanyShare"":{shares[i]}}}"));
                File.WriteAllText(Path.Combine(seed, name + "-bdbook.json"), $@"{{""ContentType"":""LicenceData"",""FileName"":""LicenceData.json"",""Document"":{{""Type"":""BD Book licence data"",""Values"":{{
                    ""Licence"":""{name}"",""Ownership"":[{ownership}],""Status"":""Firm"",""Prospect/discovery name"":[""Alpha""],""Pre drill Volumes and CoS"":""Alpha 20 MMBOE, CoS= 0.3"",""Block numbers"":[""25/1""]}}}}}}");
            }

            File.WriteAllText(Path.Combine(seed, "source.json"), $@"{{""ContentId"":""{source}"",""ContentType"":""DataSource"",""FileName"":""DataSource.json"",""Document"":{{""ContentId"":""{source}"",""Name"":""Licences"",
                ""SubLayers"":[{{""ContentId"":""{Guid.NewGuid()}"",""Name"":""PL"",""DataTypeInfoDto"":{{""Type"":""Licence"",""Kind"":""MapObject"",""ContentType"":""NpdLicence""}},""LayerContent"":[""{licences[0].Item2}"",""{licences[1].Item2}""]}}]}}}}");
            // Called only once every file is written into the folder.
            main.Server.Seed(seed);
            DataManagerFactory.GetJallatorLicenceManager().LoadLicenceData();
            Singleton<DataManager>.Instance.LoadDataSourceFromId(source);

            foreach (var (name, id, owners, shares) in licences)
            {
                LabeledAction bdBook = null;
                // FindMapObject gives null until the licence is loaded, so the null-conditional
                // keeps the wait going.
                Assert.True(FrameLoop.RunUntil(() => (bdBook = Singleton<ContentManager>.Instance.FindMapObject(id)?.Options.OfType<LabeledAction>().FirstOrDefault(o => o.Label == "JALLATOR BD Book")) != null, 1000));
                bdBook.CallAction();
                FrameLoop.Run(5);
                Assert.Equal(name, Commands.Find(Modal + "_nameLabelRow/_nameLabel").GetComponent<TMP_Text>().text);
                var pie = Commands.Find(Modal + "_JallatorOwnershipGraph").GetComponent<WMG_GraphRenderer>().PieModel;
                // For PL901 the pie must list the two owners in seed order with 60 and 40, and for
                // PL902 the one owner with 100; the shares are turned into floats to match the pie
                // values.
                Assert.Equal(owners.Zip(shares.Select(s => (float)s)), pie.Items.Select(i => (i.Name, i.Value)));
                // Closed so that the container is free for the next licence's modal.
                UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();
            }
        }
    }
}
