using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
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
        private static readonly BooleanToggle Has = new BooleanToggle(true, false);
        private static readonly BooleanToggle HasNot = new BooleanToggle(false, true);

        /// <summary>
        /// A large and a small prospect of a data source on the backend, with their filter data,
        /// loaded as the program loads a data source.
        /// </summary>
        public sealed class LoadedProspects
        {
            public readonly MapObject Large;
            public readonly MapObject Small;

            public LoadedProspects()
            {
                var store = MainScene.Started.Server.Store;
                var me = store.FindUser(MainScene.Email);
                Guid large = Guid.NewGuid(), small = Guid.NewGuid(), source = Guid.NewGuid();
                foreach (var (id, name, recoverable) in new[] { (large, "Alpha", 25), (small, "Beta", 3) })
                {
                    store.EnsureContent(id, "Prospect", me);
                    store.PutCosmos(id, "DrawingData.json", JObject.FromObject(new
                    {
                        type = "Feature",
                        geometry = new { type = "Polygon", coordinates = new[] { new[] { new[] { 2.0, 58.0 }, new[] { 2.1, 58.0 }, new[] { 2.1, 58.1 }, new[] { 2.0, 58.0 } } } },
                        properties = new { ContentId = id, Name = name, ContentType = "Prospect", DataType = "NpdProspect", Type = "Prospect", Play = "" }
                    }));
                    var filterData = Guid.NewGuid();
                    store.EnsureContent(filterData, ContentTypeConstants.FilterData, me);
                    store.PutCosmos(filterData, FileNameConstants.FilterDataFileName, JObject.FromObject(new
                    {
                        ReferenceDataType = "Prospect", ReferenceContentType = "Prospect", ReferenceContentId = id,
                        FilterValues = new { RecoverableOe = recoverable }
                    }));
                }

                var layer = new SubLayerDto(Guid.NewGuid(), "Prospects", "", new DataTypeInfoDto("Prospect", "MapObject", "Prospect"), null,
                    new List<Guid> { large, small });
                store.EnsureContent(source, "DataSource", me);
                store.PutCosmos(source, "DataSource.json", JObject.FromObject(new DataSourceDto(source, "Prospects", "", DateTime.UtcNow, new List<SubLayerDto> { layer })));

                Singleton<DataManager>.Instance.LoadDataSourceFromId(source);
                DataTypeContent content = null;
                if (!FrameLoop.RunUntil(() => ContentManager.Instance.TryGetDataTypeContent(DataType.Prospect, out content) && content.FindById(large) != null && content.FindById(small) != null, 500))
                    throw new TimeoutException("The prospects did not load.");
                Large = content.FindById(large);
                Small = content.FindById(small);
            }
        }

        private readonly LoadedProspects _prospects;

        public FilterPanelTests(LoadedProspects prospects) => _prospects = prospects;

        [Fact]
        public void ASavedFilterSwitchedOnInTheFiltersPanelHidesTheProspectsItLeavesOut()
        {
            MainPanels.OpenPanel<CustomFilterPanel>();
            var spec = new FilterSpecs("Prospect", Guid.NewGuid(), "Large prospects", "", DataType.Prospect, null, null);
            spec.FilterQueries.Add(new FilterQuery("AND", "FilterValues.RecoverableOe", ">", 10));
            FilterManager.Instance.SaveAndAddFilter(spec);
            CustomFilterPrefab row = null;
            Assert.True(FrameLoop.RunUntil(() => (row = MainPanels.GetPanel<CustomFilterPanel>().GetComponentsInChildren<CustomFilterPrefab>()
                .FirstOrDefault(r => r.Id == spec.ContentId)) != null, 200));
            var toggle = row.transform.Find("_filterToggleRow/_filterToggle").gameObject;

            Commands.Click(toggle);
            Assert.True(FrameLoop.RunUntil(() => !_prospects.Small.IsActive, 500));
            Assert.True(_prospects.Large.IsActive);

            Commands.Click(toggle);
            Assert.True(FrameLoop.RunUntil(() => _prospects.Small.IsActive, 500));
            Assert.True(_prospects.Large.IsActive);

            Commands.Click(row.transform.Find("_removeFilterBtnRow/_removeFilterBtn").gameObject);
            FrameLoop.Run(2);
            Assert.True(row == null);
        }

        [Fact]
        public void SwitchingAFilterOnWithANewValueQueriesOnlyThatValue()
        {
            var sent = new List<BooleanToggle>();
            var filter = NewBooleanFilter(sent);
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
            var applied = FilterManager.Instance.GetActiveFilterCount(DataType.Discovery);
            filter.SetValue(Has, true);
            FrameLoop.Run(1);
            Assert.Equal(applied + 1, FilterManager.Instance.GetActiveFilterCount(DataType.Discovery));

            filter.SetValue(BooleanToggle.Off, true);

            Assert.Equal(new[] { Has }, sent);
            Assert.True(filter.IsDefault);
            Assert.Equal(applied, FilterManager.Instance.GetActiveFilterCount(DataType.Discovery));
        }

        /// <summary>
        /// A boolean filter of the discoveries (none loaded) whose queries are recorded and
        /// answered with no ids on the next frame, as the backend answers.
        /// </summary>
        private static BooleanFilterModel NewBooleanFilter(List<BooleanToggle> sent)
        {
            var id = Guid.NewGuid();
            var handler = new CloudFilterHandler<BooleanToggle>(DataType.Discovery, id, (h, value) =>
            {
                sent.Add(value);
                FrameLoop.Post(() => h.OnGotResults(value, new Guid[0], true));
            });
            return new BooleanFilterModel(new LegacyFilter(id, "Has reports", DataType.Discovery, Guid.Empty, new QueryParameterDto[0], FilterType.Boolean),
                handler, ContentManager.Instance.EnsureDataType(DataType.Discovery), "has", "has not");
        }
    }
}
