/*
 * Loads an empty ApplicationArea data source and uploads one area into its only layer with
 * ImportLoader. It then opens that area's data modal through its "View and edit data" option,
 * edits the applicants and checks what the cloud returns after saving. Each stage waits a number
 * of frames, because the source's permissions, the area, its options and the modal's fields all
 * arrive some frames later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NPD.Applications;
using Dorvorio.Tests.TestSupport;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// An application area uploaded by the import's loader, opened from its menu's "View and edit
    /// data" in the application-area data modal, its applicants edited and saved.
    /// </summary>
    [Collection("FrameLoop")]
    public class ApplicationAreaDataModalTests
    {
        [Fact]
        public void AnAreasMenuOpensItsDataAndTheEditedApplicantsAreSaved()
        {
            var source = MainScene.Started.LoadSource("Areas", "Areas", new DataTypeInfoDto("ApplicationArea", "MapObject", "ApplicationArea"), new List<Guid>());
            var dataManager = Singleton<DataManager>.Instance;
            Assert.True(FrameLoop.RunUntil(() => dataManager.DataSources.Any(s => s.ContentId == source && s.PermissionLoader.HasPermissionsLoaded), 500));
            var id = Guid.NewGuid();
            var feature = JsonConvert.DeserializeObject<Feature>(@"{""type"":""Feature"",""geometry"":{""type"":""MultiPolygon"",""coordinates"":[[[[2.0,60.0],[3.0,60.0],[3.0,61.0],[2.0,60.0]]]]},
                ""properties"":{""Name"":""APA North"",""ObjectId"":1,""ContentId"":""" + id + @""",""OperatorApplicantName"":""Nordkapp Energi"",""PartnerApplicantNames"":[""Fjord Petro""],""ApplicationYear"":2021,""Stratigraphic"":""NO"",""ApplicationNo"":3,""Comments"":""""}}");
            // Constructing the loader is enough to start the upload; the loader object itself is
            // not kept.
            _ = new ImportLoader(dataManager.DataSources.Single(s => s.ContentId == source).SubLayers.Single(), new[] { feature });
            Assert.True(FrameLoop.RunUntil(() => Singleton<ContentManager>.Instance.ContentFactory.FindMapObject(id) != null, 1000));
            var area = Singleton<ContentManager>.Instance.ContentFactory.FindMapObject(id);
            // The option may not be there as soon as the area is, so the test waits for its label.
            Assert.True(FrameLoop.RunUntil(() => area.Options.OfType<LabeledAction>().Any(o => o.Label == "View and edit data"), 500));

            area.Options.OfType<LabeledAction>().Single(o => o.Label == "View and edit data").CallAction();
            const string Modal = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_ApplicationAreaDataModal(Clone)/";
            // The modal counts as filled once the operator field shows the uploaded operator.
            Assert.True(FrameLoop.RunUntil(() => Commands.Find(Modal + "_operatorNameRow/_operatorName").GetComponent<TMP_InputField>().text == "Nordkapp Energi", 500));
            Commands.Type(Commands.Find(Modal + "_operatorNameRow/_operatorName"), "Aker BP");
            Commands.Click(Commands.Find(Modal + "_addPartnerButtonRow/_addPartnerButton"));
            // Adding a partner appends a row, so the last DeleteElement's input field is the new
            // one.
            Commands.Type(Commands.Find(Modal + "_partnerInputFieldParent").GetComponentsInChildren<DeleteElement>().Last().InputField.gameObject, "Vestfjell");
            Commands.Click(Commands.Find(Modal + "_saveButtonRow/_saveButton"));
            // 50 frames let the save reach the backend before the area is read back.
            FrameLoop.Run(50);

            IApplicationArea saved = null;
            // The area is read back raw through a callback, which sets saved once the data
            // arrives.
            DataManagerFactory.GetApplicationManager().GetApplicationAreaRawFromCloud(id, (a, _) => saved = a);
            Assert.True(FrameLoop.RunUntil(() => saved != null, 500));
            Assert.Equal("Aker BP", saved.OperatorApplicantName);
            // The typed partner follows the uploaded one. Fields the modal did not touch, such as
            // ApplicationYear, keep their uploaded values.
            Assert.Equal(new[] { "Fjord Petro", "Vestfjell" }, saved.PartnerApplicantNames);
            Assert.Equal(2021, saved.ApplicationYear);
        }
    }
}
