/*
 * Drives the colour editor through its menus and maps a swatch colour onto one value of the
 * prospects' company attribute. It then checks three things: the drawn colours, the mapping read
 * back from the backend, and the colours after the prospects' source is unloaded and loaded again.
 * It uses the three prospects built by the FilterPanelTests fixture. Their company values make the
 * first and last prospect equal and the middle one different. xUnit does not run tests of the same
 * collection in parallel.
 */
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Player;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.HierarchyView;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>The colour editor in the started program, on prospects loaded as in FilterPanelTests.</summary>
    [Collection("FrameLoop")]
    public class ColorEditorTests : IClassFixture<FilterPanelTests.LoadedProspects>
    {
        /// <summary>
        /// xUnit builds one LoadedProspects per test class, so these prospects are separate from
        /// the ones FilterPanelTests gets.
        /// </summary>
        private readonly FilterPanelTests.LoadedProspects _prospects;

        public ColorEditorTests(FilterPanelTests.LoadedProspects prospects) => _prospects = prospects;

        [Fact]
        public void AMappingMadeForATextAttributeRecoloursTheProspectsByValueAndLoadsBack()
        {
            // The attributes the program fetches at its start, now with the prospects'.
            FilterManager.Instance.GetAdvancedFilterAttributesFromCloud();
            // A fixed run of frames, not a condition, gives the fetch time to answer before the
            // menu is used.
            FrameLoop.Run(30);
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Edit/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Color editor/_buttonRow/_button"));
            var modal = Assert.IsType<ColorDataModal>(UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CurrentOpenModal.Value);
            var content = modal._content;
            // The second tab holds the hierarchy view, whose items fill in over frames; hence the
            // wait for the Prospect header and its attribute button.
            Commands.Click(content.transform.Find("Case2TabButtonRow/Case2TabButton").gameObject);
            Button company = null;
            Assert.True(FrameLoop.RunUntil(() => (company = content._hierarchyView.HierarchyListItems.FirstOrDefault(i => i.GetListItemHeader() == "Prospect")?.AttributesButtonList
                .FirstOrDefault(b => b.GetComponent<AttributeItemButton>().AttributeLabel.text == "ReportedByCompany")) != null, 200));

            Commands.Click(company.gameObject);
            // Creating the section registers a preset mapping for the selected attribute, which is
            // awaited next.
            Commands.Click(content._CreateNewSectionButton.gameObject);
            Assert.True(FrameLoop.RunUntil(() => ColorManager.Instance.PresetColorMappings.Any(m => m.DataAttributeName == "ReportedByCompany"), 200));
            // The new section's values start in the missing-colour grid: one value gets the
            // picker's first swatch, then the section is created with it.
            Commands.Click(content._missingColorGridLayout.GetActiveLegendItems().First(i => i.GetLabelText() == "Aker")._editColorButton.gameObject);
            Commands.Click(content.dataModelColorPickerPopup.GetComponentsInChildren<Button>().First(b => b.transform.parent.name == "_swatchContainer").gameObject);
            Commands.Click(content._createColorSectionButton.gameObject);

            Color Colour(Dorvorio.Pres.MapObjects.MapObject m) => ((MapObjectSubLayer)m.Layer).ColorableAttribute.GetMaterialProperties(m).Colors[0];
            // The first and third prospects share the coloured company value and the middle one
            // has another, so Shallow must differ from Middle and equal Deep.
            Assert.True(FrameLoop.RunUntil(() => Colour(_prospects.Shallow) != Colour(_prospects.Middle), 200));
            Assert.Equal(Colour(_prospects.Shallow), Colour(_prospects.Deep));

            bool? loaded = null;
            // Emptying the in-memory mappings makes the check below depend on what the load brings
            // back, not on state from the steps above; the value key is expected in lower case.
            ColorDataModalServices.Instance.CustomColorMappings.Clear();
            ColorDataModalServices.Instance.GotMappedColorFromCloud(ok => loaded = ok);
            Assert.True(FrameLoop.RunUntil(() => loaded != null, 200));
            Assert.Contains(ColorDataModalServices.Instance.CustomColorMappings, m => m.DataAttributeName == "ReportedByCompany" && m.MappedValues.ContainsKey("aker"));
            modal.Close();

            // Loaded again, as at a restart, the layer asks for its prospects' values itself.
            var source = Singleton<DataManager>.Instance.DataSources.First(s => s.SubLayers.Any(l => l.ContentId == _prospects.Shallow.Layer.ContentId));
            source.UnloadAllData();
            FrameLoop.Run(5);
            source.LoadAndDrawData(source.SubLayers);
            // The reload makes new map objects under the same ids; the one wanted differs from the
            // old instance and already carries colourable attributes.
            Dorvorio.Pres.MapObjects.MapObject Reloaded(Dorvorio.Pres.MapObjects.MapObject m) =>
                Singleton<LayerManager>.Instance.SubLayers.OfType<MapObjectSubLayer>().Select(l => l.FindById(m.ContentId)).FirstOrDefault(o => o != null && o != m && o.ColorableAttributeDict.Count > 0);
            Assert.True(FrameLoop.RunUntil(() => Reloaded(_prospects.Shallow) != null && Reloaded(_prospects.Middle) != null, 200));
            Assert.NotEqual(Colour(Reloaded(_prospects.Shallow)), Colour(Reloaded(_prospects.Middle)));
        }
    }
}
