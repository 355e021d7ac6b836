/*
 * Groups the filters for one data type's content into two lists, legacy and new custom, and tells
 * listeners when filters are added, removed, loading or resettable. InitializeFilters builds the
 * legacy boolean and spatial filters for the data type. AddFilter and RemoveFilter keep each list
 * in step with its parallel id list and hook the filter's watchables to recompute the loading
 * flags. SetActive combines the caller's wish with whether the content is still loading, and a
 * change in the result refreshes every legacy filter. Saved settings are captured with
 * GetCurrentSettings and applied with SetCurrentSettings; settings that arrive before any filter
 * exists are held in InitialState until TrySetInitialSettings can apply them.
 */
using System;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.Content
{
    /// <summary>
    /// Holds the filters for one DataTypeContent. It keeps no filter of its own until AddFilter is
    /// called, and it subscribes to the content's loading flag in the constructor.
    /// </summary>
    public class FilterCollection
    {
        #region Public Variables

        public readonly DataTypeContent Content;
        /// <summary>
        /// Starts true, but SetActive forces it to false while the content is loading, whatever was
        /// asked for.
        /// </summary>
        public readonly BoolWatchable IsActive = new BoolWatchable(true);
        /// <summary>
        /// True while at least one legacy filter reports IsLoading. It is recomputed each time a
        /// tracked filter's IsLoading changes.
        /// </summary>
        public readonly BoolWatchable IsLoadingLegacy = new BoolWatchable();
        public readonly BoolWatchable IsLoadingNewCustom = new BoolWatchable();

        public Action OnAnyLegacyFilterCanResetChanged;
        public Action<IEnumerable<FilterSubSection>> OnValidFilterSubSectionsChanged;
        public Action<FilterSubSection> OnRefreshSubSection;
        public Action<IFilterModel> OnFilterAddedLegacy;
        public Action OnAllFiltersRemovedLegacy;
        public Action<IFilterModel> OnFilterAddedNew;
        public Action<IFilterModel> OnFilterRemovedNew;

        public DataType DataType => Content.DataType;

        public IEnumerable<IFilterModel> AllLegacy => _filtersLegacy;
        public IEnumerable<IFilterModel> AllNew => _filtersNew;
        public IEnumerable<Guid> IdsLegacy => _filterIdsLegacy;
        public IEnumerable<Guid> IdsNew => _filterIdsNew;
        /// <summary>
        /// These four views are rebuilt on each access by filtering the legacy list on Type and
        /// casting. A model whose Type does not match its class would make Cast throw during
        /// enumeration.
        /// </summary>
        private IEnumerable<BooleanFilterModel> BooleanFilters => _filtersLegacy.Where(f => f.Type == FilterType.Boolean).Cast<BooleanFilterModel>();
        private IEnumerable<ListFilterModel> ListFilters => _filtersLegacy.Where(f => f.Type == FilterType.List).Cast<ListFilterModel>();
        private IEnumerable<RangeFilterModel> RangeFilters => _filtersLegacy.Where(f => f.Type == FilterType.Range).Cast<RangeFilterModel>();
        private IEnumerable<SpatialFilterModel> SpatialFilters => _filtersLegacy.Where(f => f.Type == FilterType.Spatial).Cast<SpatialFilterModel>();

        #endregion

        #region Private Variables

        /// <summary>
        /// Each filter list has a parallel id list that is appended and cleared with it, so their
        /// order and counts match.
        /// </summary>
        private readonly List<IFilterModel> _filtersLegacy = new List<IFilterModel>();
        private readonly List<Guid> _filterIdsLegacy = new List<Guid>();
        private readonly List<IFilterModel> _filtersNew = new List<IFilterModel>();
        private readonly List<Guid> _filterIdsNew = new List<Guid>();

        /// <summary>
        /// Remembers the activity the caller asked for, apart from the loading state. RefreshActive
        /// reapplies it once loading ends.
        /// </summary>
        private bool _isActiveSelf = true;

        private void InvokeAnyLegacyFilterCanResetChanged() => OnAnyLegacyFilterCanResetChanged?.Invoke();

        private void RefreshIsLoadingLegacy()
        {
            IsLoadingLegacy.Value = AllLegacy.Any(f => f.IsLoading);
        }
        private void RefreshIsLoadingNewCustom()
        {
            IsLoadingNewCustom.Value = AllNew.Any(f => f.IsLoading);
        }

        /// <summary>
        /// Counts filters already added, of either kind.
        /// </summary>
        public bool HasFilters => _filtersLegacy.Count > 0 || _filtersNew.Count > 0;
        /// <summary>
        /// Set once from the constructor argument. It does not depend on the lists, so it can be
        /// true while HasFilters is still false.
        /// </summary>
        public bool WillHaveFilters { get; }

        /// <summary>
        /// Only subsections whose IsValid watchable is true. The subsections themselves are created
        /// lazily by AddFilter from the groups of legacy filters.
        /// </summary>
        public IEnumerable<FilterSubSection> ValidFilterSubSections => _filterSubSections.Where(s => s.IsValid);
        private readonly List<FilterSubSection> _filterSubSections = new List<FilterSubSection>();

        #endregion

        #region Constructor

        public FilterCollection(DataTypeContent content, bool willHaveFilters)
        {
            Content = content;
            WillHaveFilters = willHaveFilters;

            // When the content starts or stops loading, IsActive is recomputed from the remembered
            // wish.
            content.IsLoadingContent.OnValueChanged += RefreshActive;
            // Each change of IsActive makes every legacy filter refresh its own active state.
            IsActive.OnValueChanged += RefreshFilters;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the fixed legacy filters for the content's data type. Data types not listed here
        /// get none. Each lambda captures its own local filter, so CosmosFilterRunner receives that
        /// filter's query and not another's.
        /// </summary>
        public void InitializeFilters()
        {
            switch (Content.DataType)
            {
                case DataType.Wellbore:
                    var compositeLogFilter = LegacyFilterFactory.WellboreCompositeLogFilter();
                    AddBooleanFilter(compositeLogFilter, (h, v) => CosmosFilterRunner(compositeLogFilter, h, v));

                    var porPermFilter = LegacyFilterFactory.WellborePorPermFilter();
                    AddBooleanFilter(porPermFilter, (h, v) => CosmosFilterRunner(porPermFilter, h, v));

                    var cuttingsReportFilter = LegacyFilterFactory.WellboreCuttingsReportFilter();
                    AddBooleanFilter(cuttingsReportFilter, (h, v) => CosmosFilterRunner(cuttingsReportFilter, h, v));

                    var cuttingsXrfFilter = LegacyFilterFactory.WellboreCuttingsXrfFilter();
                    AddBooleanFilter(cuttingsXrfFilter, (h, v) => CosmosFilterRunner(cuttingsXrfFilter, h, v));

                    var cuttingsSpeccamFilter = LegacyFilterFactory.WellboreCuttingsSpeccamFilter();
                    AddBooleanFilter(cuttingsSpeccamFilter, (h, v) => CosmosFilterRunner(cuttingsSpeccamFilter, h, v));

                    var cuttingsQemscanFilter = LegacyFilterFactory.WellboreCuttingsQemscanFilter();
                    AddBooleanFilter(cuttingsQemscanFilter, (h, v) => CosmosFilterRunner(cuttingsQemscanFilter, h, v));

                    var cuttingsXrdFilter = LegacyFilterFactory.WellboreCuttingsXrdFilter();
                    AddBooleanFilter(cuttingsXrdFilter, (h, v) => CosmosFilterRunner(cuttingsXrdFilter, h, v));

                    var cuttingsTocFilter = LegacyFilterFactory.WellboreCuttingsTocFilter();
                    AddBooleanFilter(cuttingsTocFilter, (h, v) => CosmosFilterRunner(cuttingsTocFilter, h, v));

                    var cuttingsImageFilter = LegacyFilterFactory.WellboreCuttingsImageFilter();
                    AddBooleanFilter(cuttingsImageFilter, (h, v) => CosmosFilterRunner(cuttingsImageFilter, h, v));

                    var belnezaFilter = LegacyFilterFactory.WellboreBelnezaFilter();
                    AddBooleanFilter(belnezaFilter, (h, v) => CosmosFilterRunner(belnezaFilter, h, v));

                    var wellHasDocsFilter = LegacyFilterFactory.HasDocumentsFilter(nameof(DataType.NpdWellbore), DataType.Wellbore);
                    AddBooleanFilter(wellHasDocsFilter, (h, v) => CosmosFilterRunner(wellHasDocsFilter, h, v));

                    var withinProspectFilter = LegacyFilterFactory.IsWithinProspectFilter();
                    // Unlike the boolean filters, this spatial filter runs through
                    // RunCosmosSpatialFilter with NameGeoValue values. The model is created, but
                    // this method keeps no reference to it.
                    var _ = new SpatialFilterModel(withinProspectFilter, new CloudFilterHandler<NameGeoValue>(DataType, withinProspectFilter.ContentId,
                        (h, v) => FilterManager.Instance.RunCosmosSpatialFilter(h, v, withinProspectFilter.FilterQuery)), Content);

                    break;
                case DataType.Prospect:
                    var prospHasDocsFilter =
                        LegacyFilterFactory.HasDocumentsFilter(nameof(DataType.Prospect),
                            DataType.Prospect);
                    AddBooleanFilter(prospHasDocsFilter,
                        (h, v) => CosmosFilterRunner(prospHasDocsFilter, h, v));

                    break;
                case DataType.Discovery:
                    var discHasProdProfileFilter =
                        LegacyFilterFactory.HasNodProductionProfilesFilter(
                            nameof(DataType.NpdDiscovery), DataType.Discovery);
                    AddBooleanFilter(discHasProdProfileFilter,
                        (h, v) => CosmosFilterRunner(discHasProdProfileFilter, h, v));

                    var discHasJallatorProdProfileData = LegacyFilterFactory.DiscoveryHasJallatorProdProfileData();
                    AddBooleanFilter(discHasJallatorProdProfileData,
                        (h, v) => CosmosFilterRunner(discHasJallatorProdProfileData, h, v));

                    var discHasDocsFilter =
                        LegacyFilterFactory.HasDocumentsFilter(nameof(DataType.NpdDiscovery), DataType.Discovery);
                    AddBooleanFilter(discHasDocsFilter,
                        (h, v) => CosmosFilterRunner(discHasDocsFilter, h, v));

                    break;
                case DataType.Field:
                    var fieldHasProdProfilesFilter =
                        LegacyFilterFactory.HasNodProductionProfilesFilter(nameof(DataType.NpdField),
                            DataType.Field);
                    AddBooleanFilter(fieldHasProdProfilesFilter,
                        (h, v) => CosmosFilterRunner(fieldHasProdProfilesFilter, h, v));

                    var fieldHasJallatorProdProfileData = LegacyFilterFactory.FieldHasJallatorProdProfileData();
                    AddBooleanFilter(fieldHasJallatorProdProfileData,
                        (h, v) => CosmosFilterRunner(fieldHasJallatorProdProfileData, h, v));

                    var fieldHasDocsFilter =
                        LegacyFilterFactory.HasDocumentsFilter(nameof(DataType.NpdField), DataType.Field);
                    AddBooleanFilter(fieldHasDocsFilter,
                        (h, v) => CosmosFilterRunner(fieldHasDocsFilter, h, v));

                    break;
                case DataType.Licence:
                    var hasRelinquishmentReport = LegacyFilterFactory.HasRelinquishmentReportFilter();
                    AddBooleanFilter(hasRelinquishmentReport,
                        (h, v) => CosmosFilterRunner(hasRelinquishmentReport, h, v));

                    var hasJallatorBdBookData = LegacyFilterFactory.HasJallatorBdBookData();
                    AddBooleanFilter(hasJallatorBdBookData,
                        (h, v) => CosmosFilterRunner(hasJallatorBdBookData, h, v));

                    var licHasDocsFilter =
                        LegacyFilterFactory.HasDocumentsFilter(nameof(DataType.NpdLicence), DataType.Licence);
                    AddBooleanFilter(licHasDocsFilter,
                        (h, v) => CosmosFilterRunner(licHasDocsFilter, h, v));

                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Requires the filter's Settings to contain TrueLabel and FalseLabel entries, because the
        /// indexer is read directly. The handler passes each toggle to runFilter. The model built
        /// here is not stored in this collection's lists.
        /// </summary>
        private void AddBooleanFilter(LegacyFilter filter, Action<CloudFilterHandler<BooleanToggle>, BooleanToggle> runFilter)
        {
            var trueLabel = filter.Settings["TrueLabel"].ToString();
            var falseLabel = filter.Settings["FalseLabel"].ToString();

            var fh = new CloudFilterHandler<BooleanToggle>(DataType, filter.ContentId, runFilter);
            var _ = new BooleanFilterModel(filter, fh, Content, trueLabel, falseLabel);
        }

        /// <summary>
        /// The two versions check for duplicates in different ways: new filters by searching the id
        /// list, legacy filters by scanning the models. Either way, a second call with the same Id
        /// returns without raising events.
        /// </summary>
        public void AddFilter(IFilterModel filter)
        {
            switch (filter.Version)
            {
                case FilterVersion.NewCustom:
                    if (_filterIdsNew.Contains(filter.Id)) return;

                    _filtersNew.Add(filter);
                    _filterIdsNew.Add(filter.Id);
                    // From here on, any change in this filter's loading state recomputes
                    // IsLoadingNewCustom.
                    filter.IsLoading.OnValueChanged += RefreshIsLoadingNewCustom;

                    OnFilterAddedNew?.Invoke(filter);

                    break;

                case FilterVersion.Legacy:
                    if (_filtersLegacy.Any(f => f.Id == filter.Id)) return;

                    _filtersLegacy.Add(filter);
                    _filterIdsLegacy.Add(filter.Id);
                    // Listeners on the collection hear about a CanReset change from any legacy
                    // filter, but not which filter changed.
                    filter.CanReset.OnValueChanged += InvokeAnyLegacyFilterCanResetChanged;
                    filter.IsLoading.OnValueChanged += RefreshIsLoadingLegacy;

                    FilterSubSection filterSubSection = null;
                    if (filter.HasGroup)
                    {
                        // A group's ContentId identifies its subsection, so filters from the same
                        // group share one FilterSubSection.
                        filterSubSection = _filterSubSections.FirstOrDefault(s => s.Id == filter.FilterGroup.ContentId);
                        if (filterSubSection == null)
                        {
                            filterSubSection =
                                new FilterSubSection(filter.FilterGroup.Name, filter.FilterGroup.ContentId, DataType);
                            _filterSubSections.Add(filterSubSection);

                            // The validity change is reported on the next frame through
                            // InputHandler, and the listener then receives the whole current set
                            // of valid subsections.
                            filterSubSection.IsValid.OnValueChanged += () =>
                                InputHandler.Instance.CallNextFrame(() =>
                                    OnValidFilterSubSectionsChanged?.Invoke(ValidFilterSubSections));
                        }
                    }

                    // Listeners hear about the filter before it is placed in its subsection.
                    OnFilterAddedLegacy?.Invoke(filter);
                    filterSubSection?.AddFilter(filter);

                    break;
                case FilterVersion.OldAdvanced:
                    // Only NewCustom and Legacy are accepted; the other versions throw.
                    throw new NotSupportedException("We don't support advanced filters?");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only new custom filters can be removed one by one. A legacy filter throws here, and
        /// legacy filters are cleared through DeleteAllFilters instead.
        /// </summary>
        public void RemoveFilter(IFilterModel filter)
        {
            switch (filter.Version)
            {
                case FilterVersion.NewCustom:
                    if (!_filterIdsNew.Contains(filter.Id)) return;

                    _filtersNew.Remove(filter);
                    _filterIdsNew.Remove(filter.Id);
                    filter.IsLoading.OnValueChanged -= RefreshIsLoadingNewCustom;
                    // Recomputed at once because the removed filter may have been the only one
                    // still loading.
                    RefreshIsLoadingNewCustom();

                    OnFilterRemovedNew?.Invoke(filter);
                    // After the collection's own listeners, the panel removal is also announced
                    // through FilterManager, by id.
                    FilterManager.Instance.OnFilterRemovedFromPanel?.Invoke(filter.Id);

                    break;

                case FilterVersion.Legacy:
                    throw new NotSupportedException("Removing legacy filters is only supported by removing everyone at once");

                case FilterVersion.OldAdvanced:
                    throw new NotSupportedException("We don't support advanced filters?");

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Activates the collection again before resetting, so each legacy filter resets while
        /// active, unless the content is still loading.
        /// </summary>
        public void Reset()
        {
            SetActive(true);

            foreach (var filter in AllLegacy)
                filter.ResetFilter();
        }
        /// <summary>
        /// Does the same as Reset, but for the new custom filters only.
        /// </summary>
        public void ResetAdvanceFilters()
        {
            SetActive(true);

            foreach (var filter in AllNew)
                filter.ResetFilter();
        }

        private void RefreshFilters()
        {
            foreach (var filter in AllLegacy)
            {
                filter.RefreshActive();
            }
        }

        /// <summary>
        /// BoolWatchable is used here as a bool.
        /// </summary>
        private bool CanBeActive() => !Content.IsLoadingContent;

        public void RefreshActive()
        {
            SetActive(_isActiveSelf);
        }

        /// <summary>
        /// Example: SetActive(true) while content is loading sets IsActive to false but keeps
        /// _isActiveSelf true. When loading ends, RefreshActive turns IsActive true.
        /// </summary>
        public void SetActive(bool active)
        {
            _isActiveSelf = active;
            IsActive.Value = CanBeActive() && active;
        }

        /// <summary>
        /// A null filter reports false at once, without any request. Otherwise the result comes
        /// asynchronously from the web client callback.
        /// </summary>
        public void DeleteFilter(IFilterModel filter, Action<bool> isDeleted)
        {
            if (filter == null)
            {
                isDeleted?.Invoke(false);
                return;
            }

            SessionManager.Instance.WebClient.DeleteCosmosItem(filter.Id, ContentTypeConstants.Filter, FileNameConstants.FilterFileName,
                (req, res) =>
                {
                    if (res.IsSuccess)
                    {
                        Debug.Log("Filter deleted successfully");
                        // The local lists change only after the server reports success, so a
                        // failed delete leaves the filter in place.
                        RemoveFilter(filter);
                        isDeleted?.Invoke(true);
                    }
                    else
                    {
                        isDeleted?.Invoke(false);
                    }
                });
        }

        /// <summary>
        /// Legacy settings are split into one dictionary per filter type, keyed by filter Id. Each
        /// new filter is cast to FilterModelCustom. IsActive stores the requested state, not the
        /// state forced by loading.
        /// </summary>
        public ContentFilterSettings GetCurrentSettings()
        {
            return new ContentFilterSettings
            {
                IsActive = _isActiveSelf,
                BooleanSettings = BooleanFilters.ToDictionary(f => f.Id, f => new BooleanFilterSetting(f)),
                ListSettings = ListFilters.ToDictionary(f => f.Id, f => new ListFilterSetting(f)),
                RangeSettings = RangeFilters.ToDictionary(f => f.Id, f => new RangeFilterSetting(f)),
                SpatialSettings = SpatialFilters.ToDictionary(f => f.Id, f => new SpatialFilterSetting(f)),

                AdvanceFilterSettings = _filtersNew.ToDictionary(f => f.Id, f => new AdvanceFilterSetting((FilterModelCustom) f)),
            };
        }

        /// <summary>
        /// When there is nothing pending or no filter yet, it returns and keeps InitialState for a
        /// later call. Any exception is logged and then rethrown.
        /// </summary>
        public void TrySetInitialSettings()
        {
            try
            {
                if (!InitialState.HasSettings || !HasFilters) return;

                SetCurrentSettings(InitialState);
                // Clearing the pending settings after they are applied means they are applied only
                // once.
                InitialState = Empty;
            }
            catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log($"Stopped during {nameof(TrySetInitialSettings)} with message: {e.Message}.");
                throw;
            }
        }

        /// <summary>
        /// Returns true if the activity or any legacy filter value changed. Values applied to new
        /// custom filters do not affect the result. With no filters yet, the settings are kept in
        /// InitialState and false is returned.
        /// </summary>
        public bool SetCurrentSettings(ContentFilterSettings settings)
        {
            if (!settings.HasSettings) return false;

            if (!HasFilters)
            {
                InitialState = settings;
                return false;
            }

            bool changedValues = false;
            if (_isActiveSelf != settings.IsActive)
            {
                SetActive(settings.IsActive);
                changedValues = true;
            }

            if (BooleanFilters != null)
            {
                foreach (var setting in settings.BooleanSettings)
                {
                    var filter = BooleanFilters.FirstOrDefault(f => f.Id == setting.Key);
                    // Setting ids with no matching filter are ignored, and so are matches that
                    // already equal the setting, so no change is recorded for them.
                    if (filter == null) continue;

                    if (filter.EqualsSettings(setting.Value)) continue;

                    filter.SetValue(setting.Value);
                    changedValues = true;
                }
            }

            if (ListFilters != null)
            {
                foreach (var setting in settings.ListSettings)
                {
                    var filter = ListFilters.FirstOrDefault(f => f.Id == setting.Key);
                    if (filter == null) continue;

                    if (filter.EqualsSettings(setting.Value)) continue;

                    filter.SetValue(setting.Value);
                    changedValues = true;
                }
            }

            if (RangeFilters != null)
            {
                foreach (var setting in settings.RangeSettings)
                {
                    var filter = RangeFilters.FirstOrDefault(f => f.Id == setting.Key);
                    if (filter == null) continue;

                    if (filter.EqualsSettings(setting.Value)) continue;

                    filter.SetValue(setting.Value);
                    changedValues = true;
                }
            }
            
            // Spatial and advance settings may be null, so they are checked before being
            // enumerated.
            if (SpatialFilters != null && settings.SpatialSettings != null)
            {
                foreach (var setting in settings.SpatialSettings)
                {
                    var filter = SpatialFilters.FirstOrDefault(f => f.Id == setting.Key);
                    if (filter == null) continue;

                    if (filter.EqualsSettings(setting.Value)) continue;

                    filter.SetValue(setting.Value);
                    changedValues = true;
                }
            }
            if (AllNew != null && settings.AdvanceFilterSettings != null && settings.AdvanceFilterSettings.Count != 0)
            {
                foreach (var setting in settings.AdvanceFilterSettings)
                {
                    // When new filters exist, only matching filters of type FilterModel<bool,bool>
                    // get the value; other models with the same id are skipped.
                    if (AllNew.Any())
                    {
                        foreach (var filter in AllNew)
                        {
                            if(filter.Id != setting.Key) continue;
                            if (filter is not FilterModel<bool, bool> modelBool) continue;
                            modelBool.SetValue(setting.Value.Value);
                        }
                    }
                    else
                    {
                        // When no new filter exists yet, a FilterModelCustom is built and added
                        // for each available spec whose ContentId matches the setting key. ToList
                        // takes the matches before AddFilter runs.
                        foreach (var spec in FilterManager.Instance.CurrentAvailableFiltersSpec.Where(f =>
                                     f.ContentId == setting.Key).ToList())
                        {
                            var filter = new FilterModelCustom(spec, Content);
                            
                            AddFilter(filter);
                            // The value is set after AddFilter, so OnFilterAddedNew fires while
                            // the filter still has its initial value.
                            filter.SetValue(setting.Value.Value);
                        }
                    }
                }
            }

            return changedValues;
        }

        /// <summary>
        /// Subsections are disposed first, then each legacy filter is deleted and the legacy id
        /// list is cleared. New filters are left as they are.
        /// </summary>
        public void DeleteAllFilters()
        {
            // Runs before the filters are deleted, so no subsection still refers to a deleted
            // filter when Delete is called.
            foreach (var subSection in _filterSubSections)
                subSection.Dispose();

            _filterSubSections.Clear();

            foreach (var filter in AllLegacy)
                filter.Delete();

            _filtersLegacy.Clear();
            _filterIdsLegacy.Clear();
            // Recomputing over the now-empty list sets IsLoadingLegacy to false.
            RefreshIsLoadingLegacy();
        }

        #endregion

        /// <summary>
        /// One shared instance that is assigned to InitialState once the pending settings have been
        /// applied.
        /// </summary>
        private static readonly ContentFilterSettings Empty = new ContentFilterSettings();
        private bool _isInitialized;
        /// <summary>
        /// Settings received before any filter existed. TrySetInitialSettings applies them once
        /// HasFilters is true.
        /// </summary>
        public ContentFilterSettings InitialState;


        /// <summary>
        /// Shared body of the boolean legacy filter lambdas. It runs the toggle through
        /// FilterManager using the query of the filter captured by that lambda.
        /// </summary>
        private static void CosmosFilterRunner(LegacyFilter f, CloudFilterHandler<BooleanToggle> filterHandler,
            BooleanToggle value)
        {
            FilterManager.Instance.RunCosmosBooleanFilter(filterHandler, value, f.FilterQuery);
        }
    }
}
