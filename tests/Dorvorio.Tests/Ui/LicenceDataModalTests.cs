using System;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// Two seeded licences with their BD Book licence data, loaded from a seeded data source: each
    /// offers "JALLATOR BD Book", whose licence data (what the item opens the modal with) holds its
    /// licensees.
    /// </summary>
    [Collection("FrameLoop")]
    public class LicenceDataModalTests
    {
        [Fact]
        public void EachLicenceOffersItsBdBookWithItsLicensees()
        {
            var main = MainScene.Started;
            var seed = Directory.CreateTempSubdirectory("dorvorio-licences").FullName;
            var source = Guid.NewGuid();
            var licences = new[] { ("PL901", Guid.NewGuid(), new[] { "Equinor", "Petoro" }, new[] { 60, 40 }), ("PL902", Guid.NewGuid(), new[] { "OKEA" }, new[] { 100 }) };
            foreach (var (name, id, owners, shares) in licences)
            {
                var mm = ((System.Collections.IEnumerable)UiManager.Instance.Canvases.MainCanvas.ModalsContainer.GetType().GetField("_prefabs", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(UiManager.Instance.Canvases.MainCanvas.ModalsContainer)).OfType<Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Licence.QuanorennLicenceDataModal>();
                foreach (var m in mm) { var b = (UnityEngine.UI.Button)m.GetType().GetField("_sourceButton", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(m); Console.WriteLine("DIAG " + m.name + " " + (b == null ? "null" : string.Join(",", b.GetComponents<Component>().Select(c => c.GetType().Name)))); }
                File.WriteAllText(Path.Combine(seed, name + ".json"), $@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[2,60],[3,60],[3,61],[2,60]]]}},
                    ""properties"":{{""ContentType"":""NpdLicence"",""DataType"":""NpdLicence"",""Name"":""{name}"",""ContentId"":""{id}""}}}}");
                var ownership = string.Join(",", owners.Select((o, i) => $@"{{""NpdName"":""{o} AS"",""QuanorenName"":""{o}"",""CompanyShare"":{shares[i]}}}"));
                File.WriteAllText(Path.Combine(seed, name + "-bdbook.json"), $@"{{""ContentType"":""LicenceData"",""FileName"":""LicenceData.json"",""Document"":{{""Type"":""BD Book licence data"",""Values"":{{
                    ""Licence"":""{name}"",""Ownership"":[{ownership}],""Status"":""Firm"",""Prospect/discovery name"":[""Alpha""],""Pre drill Volumes and CoS"":""Alpha 20 MMBOE, CoS= 0.3"",""Block numbers"":[""25/1""]}}}}}}");
            }

            File.WriteAllText(Path.Combine(seed, "source.json"), $@"{{""ContentId"":""{source}"",""ContentType"":""DataSource"",""FileName"":""DataSource.json"",""Document"":{{""ContentId"":""{source}"",""Name"":""Licences"",
                ""SubLayers"":[{{""ContentId"":""{Guid.NewGuid()}"",""Name"":""PL"",""DataTypeInfoDto"":{{""Type"":""Licence"",""Kind"":""MapObject"",""ContentType"":""NpdLicence""}},""LayerContent"":[""{licences[0].Item2}"",""{licences[1].Item2}""]}}]}}}}");
            main.Server.Seed(seed);
            DataManagerFactory.GetJallatorLicenceManager().LoadLicenceData();
            Singleton<DataManager>.Instance.LoadDataSourceFromId(source);

            var bdBook = DataManagerFactory.GetJallatorLicenceManager();
            foreach (var (name, id, owners, shares) in licences)
            {
                Assert.True(FrameLoop.RunUntil(() => Singleton<ContentManager>.Instance.FindMapObject(id)?.Options.OfType<LabeledAction>().Any(o => o.Label == "JALLATOR BD Book") == true, 1000));
                var model = bdBook.GetLicenceData(DataType.Licence, name, id);
                Assert.Equal(owners, model.CompanyOwnership.Select(o => o.QuanorenName));
                Assert.Equal(shares.Select(s => (double)s), model.CompanyOwnership.Select(o => o.CompanyShare));
            }
        }
    }
}
