/*
 * Runs filters against three loaded prospects in the started program. The cases are a saved filter
 * toggled in the custom filters panel, one built in the filter editor, the quick filters' boolean
 * filter, and a spatial filter on two seeded wellbores. Two more tests drive boolean filter models
 * directly. The LoadedProspects fixture saves prospects with years 1995, 2005 and 2015 once per
 * test class, so the year thresholds used here split the early one from the other two. The last
 * two tests use NewBooleanFilter, whose handler records each query instead of calling the backend,
 * so only what the model sends is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.NPD.Prospect;
using GeoJSON.Net.Geometry;
using Dorvorio.Tests.TestSupport;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// Filters on loaded content in the started program, run by the backend stand-in: a saved
    /// filter switched on in the filters panel, and the filter models' rules under it.
    /// </summary>
    [Collection("FrameLoop")]
    public class FilterPanelTests : IClassFixture<FilterPanelTests.LoadedProspects>
    {
        /// <summary>
        /// Has sets only the first flag and HasNot only the second; the tests compare the recorded
        /// queries against these.
        /// </summary>
        private static readonly BooleanToggle Has = new BooleanToggle(true, false);
        private static readonly BooleanToggle HasNot = new BooleanToggle(false, true);

        /// <summary>
        /// Three prospects created through the program (the backend stand-in derives their drawing,
        /// filter and attribute items), an early, a middle and a late one, in a data source's layer
        /// loaded as the program loads a data source.
        /// </summary>
        public sealed class LoadedProspects
        {
            public readonly MapObject Shallow;
            public readonly MapObject Middle;
            public readonly MapObject Deep;

            /// <summary>
            /// Each prospect is saved through the prospect manager and counted only on a successful
            /// callback, so a failed save ends in the timeout rather than in a partial set.
            /// </summary>
            public LoadedProspects()
            {
                var ids = new List<Guid>();
                var saved = 0;
                foreach (var (name, year, company, lon) in new[] { ("Alpha", 1995, "Aker", 2.0), ("Beta", 2005, "Equinor", 2.5), ("Gamma", 2015, "Aker", 3.0) })
                {
                    ids.Add(Guid.NewGuid());
                    // GeoJSON.Net's Position takes latitude first: each outline is a closed ring
                    // of four positions, a triangle spanning 58 to 58.4 north and lon to lon + 0.4
                    // east.
                    var outline = new Polygon(new[] { new LineString(new[] { new Position(58, lon), new Position(58, lon + 0.4), new Position(58.4, lon + 0.4), new Position(58, lon) }) });
                    DataManagerFactory.GetProspectManager().AddProspect(new NpdProspect(name, ids.Last(), ProspectType.Prospect, HydrocarbonCase.Oil, "", outline)
                        { AssessmentYear = year, ReportedByCompany = company }, (f, ok) => saved += ok ? 1 : 0);
                }
                if (!FrameLoop.RunUntil(() => saved == 3, 500))
                    throw new TimeoutException("The prospects were not saved.");

                // The prospects exist only on the backend until this loads a source of their ids;
                // the wait then needs the Prospect content to exist and to hold every id.
                MainScene.Started.LoadSource("Prospects", "Prospects", new DataTypeInfoDto("Prospect", "MapObject", "Prospect"), ids);
                DataTypeContent content = null;
                if (!FrameLoop.RunUntil(() => ContentManager.Instance.TryGetDataTypeContent(DataType.Prospect, out content) && ids.All(id => content.FindById(id) != null), 500))
                    throw new TimeoutException("The prospects did not load.");
                (Shallow, Middle, Deep) = (content.FindById(ids[0]), content.FindById(ids[1]), content.FindById(ids[2]));
            }
        }

        private readonly LoadedProspects _prospects;

        public FilterPanelTests(LoadedProspects prospects) => _prospects = prospects;

        [Fact]
        public void ASavedFilterSwitchedOnInTheFiltersPanelHidesTheProspectsItLeavesOut()
        {
            // The filter is saved through the manager, not the editor, and its row is found in the
            // panel by the spec's content id.
            MainPanels.OpenPanel<CustomFilterPanel>();
            var spec = new FilterSpecs("Prospect", Guid.NewGuid(), "Late prospects", "", DataType.Prospect, null, null);
            // A year above 2000 leaves out only the 1995 prospect, so Shallow is hidden and the
            // other two stay.
            spec.FilterQueries.Add(new FilterQuery("AND", "FilterValues.AssessmentYear", ">", 2000));
            FilterManager.Instance.SaveAndAddFilter(spec);
            CustomFilterPrefab row = null;
            Assert.True(FrameLoop.RunUntil(() => (row = MainPanels.GetPanel<CustomFilterPanel>().GetComponentsInChildren<CustomFilterPrefab>()
                .FirstOrDefault(r => r.Id == spec.ContentId)) != null, 200));
            var toggle = row.transform.Find("_filterToggleRow/_filterToggle").gameObject;

            Commands.Click(toggle);
            Assert.True(FrameLoop.RunUntil(() => !_prospects.Shallow.IsActive, 500));
            Assert.True(_prospects.Middle.IsActive && _prospects.Deep.IsActive);

            Commands.Click(toggle);
            Assert.True(FrameLoop.RunUntil(() => _prospects.Shallow.IsActive, 500));

            // Removing destroys the row. Unity destroys objects at the end of a frame and
            // afterwards compares them equal to null, hence the two frames before the check.
            Commands.Click(row.transform.Find("_removeFilterBtnRow/_removeFilterBtn").gameObject);
            FrameLoop.Run(2);
            Assert.True(row == null);
        }

        [Fact]
        public void TheFilterEditorListsTheAttributesAndSavesANumericFilterThatHidesTheProspectsItLeavesOut()
        {
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Edit/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Filter editor/_buttonRow/_button"));
            var content = Assert.IsType<AdvancedFilterModal>(UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CurrentOpenModal.Value).AdvanceFilterContent;
            var types = content._dataTypeDropdown.SearchableDropdown;
            Assert.True(FrameLoop.RunUntil(() => types.Options.Contains("Prospect"), 200));
            // What a click on the type's item in the open list does (the list's items are blank).
            types.SetValue(Array.IndexOf(types.Options, "Prospect"));
            var group = content.AttributeItemScrollRect.content.GetComponentInChildren<AttributeGroupPrefab>();
            // The group's list has to be opened before its attribute items are looked up; items
            // without an attribute are skipped.
            Commands.Click(group.transform.Find("_openScrollRectRow/_openScrollRect").gameObject);
            var items = group.GetComponentsInChildren<AttributeListItem>().Where(i => i.Attribute != null).ToArray();
            Assert.Contains(items, i => i.Attribute.Attribute.Name == "ReportedByCompany");

            // Ticking the year attribute adds one filter row with a value field and a comparison
            // dropdown.
            Commands.Click(items.Single(i => i.Attribute.Attribute.Name == "AssessmentYear").transform.Find("_filterAttributeToggleRow/_filterAttributeToggle").gameObject);
            var row = content._filterContent.GetComponentInChildren<FilterRowPrefab>().transform;
            var value = row.Find("_singleSliderInputFieldRow/_singleSliderInputField").gameObject;
            var comparison = row.GetComponentsInChildren<SearchableDropdown>().First(d => d.name == "_comparisionOperator");
            // Each change sends a check; the answers may come in any order, so each is awaited before the next.
            bool Answered() => FrameLoop.RunUntil(() => !content._filterValidationText.text.StartsWith("Checking"), 1000);
            // With the fixture's years, equals 2000 matches none, and greater-or-equal 2005
            // matches the 2005 and 2015 prospects, the two that the text reports.
            comparison.SetValue(Array.IndexOf(comparison.Options, "equals to"));
            Answered();
            Commands.Type(value, "2000");
            Assert.True(FrameLoop.RunUntil(() => content._filterValidationText.text.StartsWith("Filter is valid, but finds zero"), 1000));

            comparison.SetValue(Array.IndexOf(comparison.Options, "greater & equals"));
            Answered();
            Commands.Type(value, "2005");
            Assert.True(FrameLoop.RunUntil(() => content._filterValidationText.text.Contains("match of 2"), 1000));
            // Emptying the field afterwards is expected to keep the last result and leave the
            // create button usable.
            Commands.Type(value, "");
            FrameLoop.Run(20);
            Assert.Contains("match of 2", content._filterValidationText.text);
            Assert.True(content._createButton.interactable);

            Commands.Type(content._nameInput.InputFieldTmp.gameObject, "Late prospects");
            Commands.Click(content._createButton.gameObject);
            MainPanels.OpenPanel<CustomFilterPanel>();
            CustomFilterPrefab saved = null;
            Assert.True(FrameLoop.RunUntil(() => (saved = MainPanels.GetPanel<CustomFilterPanel>().GetComponentsInChildren<CustomFilterPrefab>()
                .FirstOrDefault(r => r.Model.Name == "Late prospects")) != null, 200));
            var toggle = saved.transform.Find("_filterToggleRow/_filterToggle").gameObject;
            // The saved filter has the same effect as the one in the first test: 2005 and up hides
            // only Shallow.
            Commands.Click(toggle);
            Assert.True(FrameLoop.RunUntil(() => !_prospects.Shallow.IsActive, 500));
            Assert.True(_prospects.Middle.IsActive && _prospects.Deep.IsActive);
            Commands.Click(toggle);
            Assert.True(FrameLoop.RunUntil(() => _prospects.Shallow.IsActive, 500));
        }

        [Fact]
        public void TheQuickFiltersPanelSwitchesTheProspectsHasDocumentsFilter()
        {
            // The panel's boolean controller for prospects is found by its data type; its false
            // toggle is the "no" tick.
            MainPanels.OpenPanel<FilterPanel>();
            var hasNot = MainPanels.GetPanel<FilterPanel>().GetComponentsInChildren<BooleanFilterController>()
                .First(c => c.DataType == DataType.Prospect).transform.Find("_falseToggleRow/_falseToggle").gameObject;

            // Both ticks start on while the filter is off; the "no" tick off asks for the prospects with documents (none).
            Commands.Click(hasNot);
            Assert.True(FrameLoop.RunUntil(() => !_prospects.Shallow.IsActive && !_prospects.Deep.IsActive, 500));
            // Clicking the same tick again returns it to its starting state, and the prospects
            // show again.
            Commands.Click(hasNot);
            Assert.True(FrameLoop.RunUntil(() => _prospects.Shallow.IsActive && _prospects.Deep.IsActive, 500));
        }

        [Fact]
        public void TheIsWithinProspectFilterKeepsTheWellboresInsideTheProspect()
        {
            // Two wellbore features are written as GeoJSON files, with coordinates in
            // longitude-latitude order, and seeded into the backend before their source is loaded.
            var seed = Directory.CreateTempSubdirectory("dorvorio-wells").FullName;
            // The first well, at 58.1 north and 2.3 east, lies inside Alpha's triangle: north
            // minus 58 is 0.1, under east minus 2.0, which is 0.3. The second, at 5.0 east, lies
            // outside it.
            var wells = new[] { (Guid.NewGuid(), "2/1-1", 2.3), (Guid.NewGuid(), "2/9-9", 5.0) };
            foreach (var (id, name, lon) in wells)
                File.WriteAllText(Path.Combine(seed, id + ".json"), $"{{\"type\":\"Feature\",\"geometry\":{{\"type\":\"Point\",\"coordinates\":[{lon},58.1]}}," +
                    $"\"properties\":{{\"ContentType\":\"NpdWellbore\",\"DataType\":\"NpdWellbore\",\"Name\":\"{name}\",\"Type\":\"EXPLORATION\",\"TD\":3000,\"PlotSymbol\":1,\"ContentId\":\"{id}\"}}}}");
            MainScene.Started.Server.Seed(seed);
            MainScene.Started.LoadSource("Wells", "Wells", new DataTypeInfoDto("Wellbore", "MapObject", "NpdWellbore"), wells.Select(w => w.Item1).ToList());
            DataTypeContent content = null;
            Assert.True(FrameLoop.RunUntil(() => ContentManager.Instance.TryGetDataTypeContent(DataType.Wellbore, out content) && wells.All(w => content.FindById(w.Item1) != null), 500));

            var filter = content.Filters.AllLegacy.OfType<SpatialFilterModel>().Single();
            // The spatial filter must finish initialising before a value is set.
            Assert.True(FrameLoop.RunUntil(() => filter.IsInitialized.Value, 200));
            // The option Alpha gives (the options are read once, when the shared scene's wellbores first load).
            var alpha = new Polygon(new[] { new LineString(new[] { new Position(58, 2.0), new Position(58, 2.4), new Position(58.4, 2.4), new Position(58, 2.0) }) });
            // The value is the prospect's name plus its outline serialised to GeoJSON by
            // Newtonsoft; the true argument applies it, and then only the outside well is hidden.
            filter.SetValue(new NameGeoValue("Alpha", Newtonsoft.Json.JsonConvert.SerializeObject(alpha)), true);
            Assert.True(FrameLoop.RunUntil(() => !content.FindById(wells[1].Item1).IsActive, 500));
            Assert.True(content.FindById(wells[0].Item1).IsActive);
        }

        [Fact]
        public void SwitchingAFilterOnWithANewValueQueriesOnlyThatValue()
        {
            var sent = new List<BooleanToggle>();
            var filter = NewBooleanFilter(sent);
            // The two values set with false send nothing; only the one set with true is queried,
            // so sent holds just HasNot.
            filter.SetValue(BooleanToggle.On, false);
            filter.SetValue(Has, false);

            filter.SetValue(HasNot, true);

            Assert.Equal(new[] { HasNot }, sent);
        }

        [Fact]
        public void ClearingBothTicksLiftsAnAppliedFilterWithoutAQuery()
        {
            var sent = new List<BooleanToggle>();
            var filter = NewBooleanFilter(sent);
            FrameLoop.Run(1);
            // The applied count for corals is read after a frame; it rises by one once the posted
            // answer to Has is handled on the next frame.
            var applied = FilterManager.Instance.GetActiveFilterCount(DataType.Coral);
            filter.SetValue(Has, true);
            FrameLoop.Run(1);
            Assert.Equal(applied + 1, FilterManager.Instance.GetActiveFilterCount(DataType.Coral));

            // Off clears both ticks: the filter returns to default and leaves the applied set
            // without sending a query, so sent still holds only Has.
            filter.SetValue(BooleanToggle.Off, true);

            Assert.Equal(new[] { Has }, sent);
            Assert.True(filter.IsDefault);
            Assert.Equal(applied, FilterManager.Instance.GetActiveFilterCount(DataType.Coral));
        }

        /// <summary>
        /// A boolean filter of the corals (none loaded; no Quick filters controller sets its value)
        /// whose queries are recorded and answered with no ids on the next frame, as the backend answers.
        /// </summary>
        private static BooleanFilterModel NewBooleanFilter(List<BooleanToggle> sent)
        {
            // The handler and the LegacyFilter that the model wraps share this id.
            var id = Guid.NewGuid();
            var handler = new CloudFilterHandler<BooleanToggle>(DataType.Coral, id, (h, value) =>
            {
                sent.Add(value);
                FrameLoop.Post(() => h.OnGotResults(value, new Guid[0], true));
            });
            return new BooleanFilterModel(new LegacyFilter(id, "Has reports", DataType.Coral, Guid.Empty, new QueryParameterDto[0], FilterType.Boolean),
                handler, ContentManager.Instance.EnsureDataType(DataType.Coral), "has", "has not");
        }
    }
}
