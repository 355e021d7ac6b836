/*
 * Keeps the catalog of saved filter specs and advanced filter attributes loaded from the web
 * client's item store, and switches filters on and off on each loaded DataTypeContent. Init starts
 * both cloud loads, restores the user's saved filter settings and then writes the settings back to
 * UserPreferences on every change. The RunCosmos* methods fill "$VALUE$" placeholders in a query
 * template, send it, and hand the returned ids to a CloudFilterHandler. ApplyFilterResult and
 * ResetFilter turn those ids into per-MapObject match flags. They also track which filters are
 * active, and with how many results, for the active-filter panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Singleton reached through Instance, which goes through AbstractManager.GetInstance. Most
    /// methods find a data type's content through ContentManager.Instance.TryGetDataTypeContent and
    /// do nothing, log or queue when that content is not loaded yet.
    /// </summary>
    public class FilterManager : AbstractManager
    {
        #region FILTER_SETTINGS

        /// <summary>
        /// Raised with the whole _newFilters list after a non-empty cloud load, and after a
        /// successful save of a spec whose ContentId was not yet in the list.
        /// </summary>
        public event Action<IEnumerable<FilterSpecs>> OnAvailableNewFiltersUpdated;
        /// <summary>
        /// Raised with AdvancedFilterAttributes after a non-empty attribute load, once the merged
        /// Prospect set has been appended.
        /// </summary>
        public event Action<List<FilterAttributes>> OnAvailableFilterAttribute;
        /// <summary>
        /// Raised after a successful save replaced an existing spec with the same ContentId in
        /// _newFilters.
        /// </summary>
        public Action<FilterSpecs> OnSingleFiltersUpdated;

        /// <summary>
        /// Raised when the active-filter tracking dictionaries change, so the active-filter panel
        /// can re-read GetActiveFilterInfo.
        /// </summary>
        public Action OnFilterToggled;
        /// <summary>
        /// Init subscribes RefreshActiveFilters, so invoking this with a filter id drops that id
        /// from active-filter tracking.
        /// </summary>
        public Action<Guid> OnFilterRemovedFromPanel;

        private static FilterManager _instance;
        public static FilterManager Instance => GetInstance(ref _instance);

        /// <summary>
        /// Init adds a handler that saves GetCurrentFilterSettings into UserPreferences. Every
        /// unpaused TryInvokeFilterChange therefore persists the current state.
        /// </summary>
        public static Action OnAnyFilterChange;

        /// <summary>
        /// True while SetFilterSettings is applying saved settings. The many add and remove calls
        /// made then do not each raise OnAnyFilterChange; one change event is raised at the end
        /// instead.
        /// </summary>
        private bool _pauseFilterChangeInvoking;

        private readonly List<LegacyFilter> _filters = new List<LegacyFilter>();
        /// <summary>
        /// Catalog of filter specs from the cloud. GotFilters replaces it wholesale, and
        /// OnFilterSaved replaces or appends single entries keyed by ContentId.
        /// </summary>
        private readonly List<FilterSpecs> _newFilters = new List<FilterSpecs>();
        private List<FilterGroup> _filterGroups;
        /// <summary>
        /// Handle of the running settings coroutine, kept so a new SetFilterSettings call can stop
        /// the previous one first.
        /// </summary>
        private Coroutine _filterSettingsCoroutine;

        public IEnumerable<FilterSpecs> CurrentAvailableFiltersSpec => _newFilters;

        /// <summary>
        /// Set true when GetFiltersFromCloud sends its request and false when GotFilters finishes,
        /// whether the load succeeded or not.
        /// </summary>
        public readonly BoolWatchable IsLoadingNewFilters = new BoolWatchable();
        public List<FilterAttributes> AdvancedFilterAttributes = new List<FilterAttributes>();
        /// <summary>
        /// Set true when the attribute request fails; nothing in this class sets it back to false.
        /// </summary>
        public BoolWatchable FilterAttributeError = new BoolWatchable(false);


        /// <summary>
        /// Carries a filter's on/off value across an edit, keyed by the filter's id. EditFilter
        /// stores it before deactivating, and RefreshFilter reads and removes it after the save
        /// succeeds.
        /// </summary>
        private Dictionary<Guid, bool> _filterAppliedStatus = new Dictionary<Guid, bool>();
        /// <summary>
        /// Every Source seen among Prospect attribute sets; MergeProspectFilterAttributes joins
        /// them into the merged set's Source.
        /// </summary>
        private HashSet<string> sources = new HashSet<string>();


        /// <summary>
        /// Specs whose data type content was not loaded when ActivateFilter was called.
        /// TryRefreshPendingFilters retries them each time ContentManager reports loaded data types
        /// changed.
        /// </summary>
        private readonly List<FilterSpecs> _pendingToAddFilters = new List<FilterSpecs>();

        /// <summary>
        /// Both cloud requests report back through callbacks. SetFilterSettings uses _newFilters as
        /// it stands when its coroutine reaches each data type.
        /// </summary>
        protected override void Init()
        {
            GetAdvancedFilterAttributesFromCloud();
            
            // The group list must exist before GetFilterGroupsLocal adds to it.
            _filterGroups = new List<FilterGroup>();
            GetFilterGroupsLocal();
            

            GetFiltersFromCloud();

            // The saved settings are restored first. The persistence handler added next then stays
            // subscribed, so every later change overwrites UserPreferences.FilterSettings.
            SetFilterSettings(ApplicationSettings.UserPreferences.FilterSettings);

            OnAnyFilterChange += () =>
            {
                ApplicationSettings.UserPreferences.FilterSettings = GetCurrentFilterSettings();
            };

            // Lets filters queued while their content was missing be activated once that content
            // loads.
            ContentManager.Instance.OnLoadedDataTypesUpdated += TryRefreshPendingFilters;
            OnFilterRemovedFromPanel += RefreshActiveFilters;
        }


        public void GetAdvancedFilterAttributesFromCloud()
        {
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType("FilterAttributes", GotFilterAttributes);
        }

        private void TryInvokeFilterChange()
        {
            if (!_pauseFilterChangeInvoking)
            {
                OnAnyFilterChange?.Invoke();
            }
        }

        /// <summary>
        /// Resets only the legacy filters of every loaded content; ResetAllAdvanceFilters handles
        /// the advanced ones, and ResetAllFilters calls both.
        /// </summary>
        public void ResetAllLegacyFilters()
        {
            foreach (DataTypeContent dataTypeContent in ContentManager.Instance.AllDataTypeContents)
            {
                dataTypeContent.Filters.Reset();
            }
        }

        public void ResetAllAdvanceFilters()
        {
            foreach (DataTypeContent dataTypeContent in ContentManager.Instance.AllDataTypeContents)
            {
                dataTypeContent.Filters.ResetAdvanceFilters();
            }
        }

        /// <summary>
        /// Only contents that have filters get an entry, keyed by DataType. ToDictionary would
        /// throw if two contents shared a DataType.
        /// </summary>
        public FilterSettings GetCurrentFilterSettings()
        {
            return new FilterSettings()
            {
                Settings = ContentManager.Instance.AllDataTypeContents
                    .Where(c => c.Filters.HasFilters)
                    .ToDictionary(c => c.DataType, c => c.Filters.GetCurrentSettings())
            };
        }

        /// <summary>
        /// Returns something a caller can yield on. With no settings it returns an end-of-frame
        /// wait without changing anything; otherwise it returns the started coroutine. A call made
        /// while a previous apply is running stops that apply, so only the latest settings are
        /// applied.
        /// </summary>
        public YieldInstruction SetFilterSettings(FilterSettings settings)
        {
            if (!settings.HasSettings || !settings.Settings.HasAny())
            {
                return new WaitForEndOfFrame();
            }
            // The pause flag is set before the coroutine starts. The coroutine runs synchronously
            // up to its first yield, and the filter changes made there must not raise events.
            _pauseFilterChangeInvoking = true;
            if (_filterSettingsCoroutine != null)
            {
                StopCoroutine(_filterSettingsCoroutine);
            }
            _filterSettingsCoroutine = StartCoroutine(SetFilterSettingsCoroutine());

            return _filterSettingsCoroutine;

            IEnumerator SetFilterSettingsCoroutine()
            {
                // Records whether any data type reported availability. If none did, no change
                // event is raised at the end.
                bool yieldedToEndOfFrame = false;
                foreach (var dataType in settings.Settings.Keys)
                {
                    // Settings for data types whose content is not loaded are skipped, not queued.
                    if (!ContentManager.Instance.TryGetDataTypeContent(dataType, out var content))
                    {
                        continue;
                    }

                    // Specs for this data type, used to map each filter id (ContentId) back to its
                    // spec.
                    var dFilterModels = CurrentAvailableFiltersSpec.Where(f => f.DataType == dataType).ToList();
                    // The key comes from Settings.Keys, so this lookup always finds a value.
                    settings.Settings.TryGetValue(dataType, out var contentFilterSettings);
                    if (!contentFilterSettings.HasSettings)
                    {
                        continue;
                    }
                    
                    // Applies the stored settings to the content's filter collection. The bool it
                    // returns decides below whether to wait a frame after this data type.
                    var availability = content.Filters.SetCurrentSettings(settings.Settings[dataType]);
                    
                    // Remove all current filters
                    foreach (var filterModel in new List<IFilterModel>(content.Filters.AllNew))
                    {
                        var dFilterModel = dFilterModels.FirstOrDefault(f => f.ContentId == filterModel.Id);
                        if (dFilterModel == null)
                        {
                            Debug.LogError($"FilterSpec not found for setting filter in {dataType}");
                            continue;
                        }
                        DeactivateFilter(dFilterModel);
                    }

                    // Re-adds each saved advanced filter from its spec, then sets its stored
                    // value. Ids missing from the catalog are logged and skipped.
                    foreach (var item in contentFilterSettings.AdvanceFilterSettings)
                    {
                        var dFilterModel = dFilterModels.FirstOrDefault(f => f.ContentId == item.Key);
                        if (dFilterModel == null)
                        {
                            Debug.LogError($"FilterSpec not found for setting filter in {dataType}");
                            continue;
                        }

                        // Skips ids already present, so applying the same settings twice does not
                        // add duplicate filters.
                        if (ContainsNewFilter(content.Filters, item.Key))
                        {
                            continue;
                        }
                        
                        var customClientFilter = new FilterModelCustom(dFilterModel, content);
                        content.Filters.AddFilter(customClientFilter);
                        customClientFilter.SetValue(item.Value.Value);
                    }
                    

                    // Waits one frame after each data type whose SetCurrentSettings returned true
                    // before moving to the next.
                    if (availability)
                    {
                        yieldedToEndOfFrame = true;
                        yield return new WaitForEndOfFrame();
                    }
                }

                // The flag is cleared before the final event so that event is not suppressed. A
                // run that never yielded raises no event at all.
                _pauseFilterChangeInvoking = false;
                if (yieldedToEndOfFrame)
                {
                    TryInvokeFilterChange();
                }
            }
        }

        /// <summary>
        /// True when a filter with this id is already in the collection's new filters.
        /// </summary>
        private static bool ContainsNewFilter(FilterCollection filterCollection, Guid guid)
        {
            return filterCollection.AllNew.Any(x => x.Id == guid);
        }

        #region FILTER_MANAGEMENT


        /// <summary>
        /// Builds the seven fixed filter groups from LegacyFilterFactory in a fixed order;
        /// GetFilterGroup searches them.
        /// </summary>
        private void GetFilterGroupsLocal()
        {
            FilterGroup nodGroup = LegacyFilterFactory.NodFilterGroup();
            FilterGroup rwiGroup = LegacyFilterFactory.RwiFilterGroup();
            FilterGroup diskosGroup = LegacyFilterFactory.DiskosGroup();
            FilterGroup advancedGroup = LegacyFilterFactory.AdvancedGroup();
            FilterGroup belnezaGroup = LegacyFilterFactory.BELNEZAGroup();
            FilterGroup jallatorGroup = LegacyFilterFactory.JallatorGroup();
            FilterGroup customGroup = LegacyFilterFactory.CustomFilterGroup();
            
            _filterGroups.Add(nodGroup);
            _filterGroups.Add(rwiGroup);
            _filterGroups.Add(diskosGroup);
            _filterGroups.Add(advancedGroup);
            _filterGroups.Add(belnezaGroup);
            _filterGroups.Add(jallatorGroup);
            _filterGroups.Add(customGroup);
        }

        /// <summary>
        /// Returns the first group whose ContentId equals the id, or null when none does.
        /// </summary>
        public FilterGroup GetFilterGroup(Guid id)
        {
            return _filterGroups.FirstOrDefault(x => x.ContentId.Equals(id));
        }

        /// <summary>
        /// Uses List.Contains, so a spec that FilterSpecs equality considers already queued is not
        /// queued again. Repeated failed activations therefore do not grow the list.
        /// </summary>
        private void TryAddToPendingFilters(FilterSpecs filter)
        {
            if (_pendingToAddFilters.Contains(filter))
            {
                return;
            }
            
            _pendingToAddFilters.Add(filter);
        }
        
        private void TryRefreshPendingFilters()
        {
            // Iterates over a copy because successful specs are removed during the loop. Specs
            // whose content is still missing stay queued, and ActivateFilter's own re-queue is
            // ignored as a duplicate.
            foreach (FilterSpecs filterSpecs in new List<FilterSpecs>(_pendingToAddFilters))
            {
                if(ActivateFilter(filterSpecs))
                {
                    _pendingToAddFilters.Remove(filterSpecs);
                }
            }
        }

        /// <summary>
        /// Returns false and queues the spec when its content is not loaded. Otherwise it builds a
        /// FilterModelCustom for the content, marks it active and raises the change event.
        /// </summary>
        public bool ActivateFilter(FilterSpecs filter)
        {
            if (!ContentManager.Instance.TryGetDataTypeContent(filter.DataType, out var content))
            {
                Debug.LogError($"Can't add filter, DataTypeContent {filter.DataType} isn't loaded yet");
                TryAddToPendingFilters(filter);
                return false;
            }
            

            var customClientFilter = new FilterModelCustom(filter, content);
            customClientFilter.SetActive(true);
            TryInvokeFilterChange();

            return true;
        }

        /// <summary>
        /// Restores the on/off value EditFilter remembered. It takes the last filter in AllNew with
        /// the spec's ContentId, and then, one frame later, sets that value, removes the remembered
        /// entry and raises the change event.
        /// </summary>
        private void RefreshFilter(FilterSpecs filter)
        {
            if (!ContentManager.Instance.TryGetDataTypeContent(filter.DataType, out var content))
            {
                Debug.LogError($"Can't refresh filter, DataTypeContent {filter.DataType} isn't loaded yet");
                return;
            }
            
            var dFilter = content.Filters.AllNew.LastOrDefault((f => f.Id == filter.ContentId));
            if (dFilter == null)
            {
                return;
            }
            
            if (dFilter is FilterModelCustom customFilter)
            {
                if(_filterAppliedStatus.TryGetValue(dFilter.Id, out var filterStatus))
                {
                    InputHandler.Instance.CallNextFrame(() =>
                    {
                        customFilter.SetValue(filterStatus);
                        // dFilter.Id was matched against filter.ContentId, so this removes the
                        // same key read above.
                        _filterAppliedStatus.Remove(filter.ContentId);
                        TryInvokeFilterChange();
                    }, 1);
                    
                }
                else
                {
                    Debug.LogError($"Filter applied status not found in refresh filter method, count: {_filterAppliedStatus.Count}");
                }
            }
            else
            {
                Debug.LogError("Filter modal not found in refresh filter method");
            }
        }

        /// <summary>
        /// A custom filter that is currently on is switched off before removal, so its effect is
        /// cleared first. The last filter in AllNew with the spec's ContentId is the one removed.
        /// </summary>
        public void DeactivateFilter(FilterSpecs filter)
        {
            if (!ContentManager.Instance.TryGetDataTypeContent(filter.DataType, out var content))
            {
                Debug.LogError($"Can't remove filter, DataTypeContent {filter.DataType} isn't loaded yet");
                return;
            }

            var dFilter = content.Filters.AllNew.LastOrDefault((f => f.Id == filter.ContentId));
            
            if (dFilter is FilterModelCustom customClientFilter && customClientFilter.CurrentValue)
            {
                customClientFilter.SetValue(false);
            }

            content.Filters.RemoveFilter(dFilter);
            TryInvokeFilterChange();
        }

        /// <summary>
        /// A filter counts as active when any new filter in its content has the spec's ContentId.
        /// Specs whose content is not loaded are reported as inactive.
        /// </summary>
        public bool IsActive(FilterSpecs filter)
        {
            if (!ContentManager.Instance.TryGetDataTypeContent(filter.DataType, out var content))
            {
                return false;
            }
            
            return content.Filters.AllNew.FirstOrDefault((f => f.Id == filter.ContentId)) != null;
        }
        
        /// <summary>
        /// Uploads the spec as UTF-8 JSON under its ContentId. In the callback, OnFilterSaved
        /// updates the catalog and then ActivateFilter runs, whatever the response was.
        /// </summary>
        public void SaveAndAddFilter(FilterSpecs filter)
        {
            var inputJson = JsonConvert.SerializeObject(filter);
            var bytes = Encoding.UTF8.GetBytes(inputJson);

            SessionManager.Instance.WebClient.CreateAndAddToCosmos(filter.ContentId, ContentTypeConstants.Filter, bytes,
                FileNameConstants.FilterFileName, (request, response) =>
                {
                    OnFilterSaved(request, response, filter);
                    ActivateFilter(filter);
                });
        }

        /// <summary>
        /// The edit flow runs in this order. It clears the remembered values and stores this
        /// filter's current value, then deactivates the filter and uploads the changed spec. On
        /// success, OnFilterSaved replaces the catalog entry and schedules RefreshFilter, which
        /// reapplies the stored value. If the content is not loaded, it returns before deactivating
        /// or uploading.
        /// </summary>
        public void EditFilter(FilterSpecs filter)
        {
            // Cleared first so only this edit's value is held when RefreshFilter runs.
            _filterAppliedStatus.Clear();
            if (!ContentManager.Instance.TryGetDataTypeContent(filter.DataType, out var content))
            {
                return;
            }
            
            var filterModel = content.Filters.AllNew.FirstOrDefault(x => x.Id == filter.ContentId) as FilterModelCustom;

            if (filterModel != null)
            {
                _filterAppliedStatus.TryAdd(filterModel.Id, filterModel.CurrentValue);
            }
            else
            {
                Debug.LogError("Filter not found in edit filter method");
            }
            
            DeactivateFilter(filter);
            var inputJson = JsonConvert.SerializeObject(filter);
            var bytes = Encoding.UTF8.GetBytes(inputJson);
            
            SessionManager.Instance.WebClient.CreateAndAddToCosmos(filter.ContentId, ContentTypeConstants.Filter, bytes,
                FileNameConstants.FilterFileName, (request, response) => OnFilterSaved(request, response, filter));
        }

        /// <summary>
        /// On success, a spec whose ContentId is already in _newFilters is replaced at the same
        /// index, and RefreshFilter is scheduled one frame later. A new ContentId is appended
        /// instead and the whole list is announced. On failure only a log line is written; a null
        /// response gives an empty message.
        /// </summary>
        private void OnFilterSaved(HTTPRequest request, HTTPResponse response, FilterSpecs filter)
        {
            if (response != null && response.IsSuccess)
            {
                FilterSpecs existingFilter = _newFilters.FirstOrDefault(x => x.ContentId == filter.ContentId);
                if (existingFilter != null)
                {
                    int index = _newFilters.IndexOf(existingFilter);
                    _newFilters[index] = filter;
                    OnSingleFiltersUpdated?.Invoke(filter);
                    
                    InputHandler.Instance.CallNextFrame(() =>
                    {
                        RefreshFilter(filter);
                    }, 1);
                }
                else
                {
                    _newFilters.Add(filter);
                    OnAvailableNewFiltersUpdated?.Invoke(_newFilters);
                }
                
                Debug.Log("Filter upload success.");
            }
            else
            {
                Debug.Log("Filter upload failed with message " + response?.Message + ".");
            }
        }

        /// <summary>
        /// Starts a full catalog reload; GotFilters handles the response and clears the loading
        /// flag.
        /// </summary>
        public void GetFiltersFromCloud()
        {
            IsLoadingNewFilters.Value = true;
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType("Filter", GotFilters);
        }

        /// <summary>
        /// The response wraps the items in a result field, which is serialized back to text and
        /// parsed again as a list of FilterSpecs. A non-empty list replaces the catalog. An empty
        /// list leaves the previous catalog and its listeners untouched.
        /// </summary>
        private void GotFilters(HTTPRequest request, HTTPResponse response)
        {
            if (response != null && response.IsSuccess)
            {
                var rawResult = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                var filters =
                    JsonConvert.DeserializeObject<List<FilterSpecs>>(rawResult.result.ToString());
                if (filters.Any())
                {
                    _newFilters.Clear();
                    _newFilters.AddRange(filters);
                    OnAvailableNewFiltersUpdated?.Invoke(_newFilters);
                }

                else
                {
                    Debug.LogError("No filters available");
                }
                 
            }
            else
            {
                Debug.LogError(response.FormatMessage());
            }

            IsLoadingNewFilters.Value = false;
        }
        #endregion
        
        #region ADVANCED_FILTERS

        /// <summary>
        /// Direct attribute sets go straight into AdvancedFilterAttributes, except the
        /// NpdInactiveLicence and Prospect types. Prospect sets are merged into one combined set,
        /// which is appended last if it has any attributes. The combined set and sources are not
        /// cleared here, so a second load merges into what the first built.
        /// </summary>
        private void GotFilterAttributes(HTTPRequest request, HTTPResponse response)
        {
            if (response.IsNonNullAndSuccess())
            {
                var rawResult = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                var filterAttributes =
                    JsonConvert.DeserializeObject<List<FilterAttributes>>(rawResult.result.ToString());

                if (filterAttributes.Any())
                {
                    AdvancedFilterAttributes.Clear();
                    foreach (var attribute in filterAttributes)
                    {
                        if (attribute.FilterContentType != "NpdInactiveLicence" && attribute.FilterContentType != "Prospect")
                        {
                            AdvancedFilterAttributes.Add(attribute);
                        }

                        if (attribute.FilterContentType == "Prospect")
                        {
                            MergeProspectFilterAttributes(attribute);
                        }
                    }

                    if (_prospectFilterAttributes.Attributes.Any())
                    {
                        AdvancedFilterAttributes.Add(_prospectFilterAttributes);
                    }
                    
                    OnAvailableFilterAttribute?.Invoke(AdvancedFilterAttributes);
                }

                else
                {
                    Debug.LogError("No filter attributes available");
                }
            }
            else
            {
                FilterAttributeError.Value = true;
                Debug.LogError(response.FormatMessage());
            }
        }

        /// <summary>
        /// Combined Prospect attribute set built across all Prospect entries; _tempFilterAttributes
        /// is scratch space for newly found attribute names.
        /// </summary>
        private FilterAttributes _prospectFilterAttributes = new();
        private FilterAttributes _tempFilterAttributes = new();
        
        /// <summary>
        /// Merges one incoming Prospect set into the combined set, matching attributes by Name. A
        /// PRIMITIVE attribute has its values or range widened. For a JOIN attribute, only nested
        /// attributes present on both sides are kept. Names found only in the incoming set are
        /// appended, and the combined Source becomes every seen source joined with " / ".
        /// </summary>
        private void MergeProspectFilterAttributes(FilterAttributes incomingFilterAttributes)
        {
            sources.Add(incomingFilterAttributes.Source);
            // IF EMPTY, COPY INCOMING ATTR
            if (_prospectFilterAttributes.Attributes.Any() == false)
            {
                _prospectFilterAttributes = incomingFilterAttributes;
                return;
            }
            
            // ELSE, COMPARE ATTR
            foreach (var incomingAttribute in incomingFilterAttributes.Attributes)
            {
                foreach (var existingAttribute in _prospectFilterAttributes.Attributes)
                {
                    if (incomingAttribute.Name == existingAttribute.Name)
                    {
                        //if incoming attr is primitive, then merge into existing attr
                        if (incomingAttribute.Operation == "PRIMITIVE")
                        {
                            CheckPrimitiveAttribute(incomingAttribute, existingAttribute);
                        }
                        // attr is JOIN, then look for nested attributes and combine the matching ones
                        else if (incomingAttribute.Operation == "JOIN")
                        {
                            var incomingValue = JArray.FromObject(incomingAttribute.Value);
                            var existingValue = JArray.FromObject(existingAttribute.Value);

                            List<FilterAttribute> finalnestedAttributes = new List<FilterAttribute>();
                            
                            foreach (var incomingToken in incomingValue)
                            {
                                // Each token is serialized and parsed again into a
                                // FilterAttribute, so the merge below works on these copies. The
                                // copies are written back as a new array at the end.
                                var incomingJoinAttribute = JsonConvert.DeserializeObject<FilterAttribute>(JsonConvert.SerializeObject(incomingToken));

                                foreach (var existingToken in existingValue)
                                {
                                    var existingJoinAttribute = JsonConvert.DeserializeObject<FilterAttribute>(JsonConvert.SerializeObject(existingToken));

                                    if (incomingJoinAttribute.Name == existingJoinAttribute.Name)
                                    {
                                        if (incomingJoinAttribute.Operation == "PRIMITIVE")
                                        {
                                            CheckPrimitiveAttribute(incomingJoinAttribute, existingJoinAttribute);
                                        }
                                        
                                        // The merged existing copy is the one kept, so the nested
                                        // attribute keeps the existing entry's other fields.
                                        incomingJoinAttribute = existingJoinAttribute;
                                        finalnestedAttributes.Add(incomingJoinAttribute);
                                    }
                                }
                            }

                            existingAttribute.Value = JArray.FromObject(finalnestedAttributes);
                        }
                        else
                        {
                            Debug.Log("Unhandled Operation " + incomingAttribute.Operation);
                        }
                    }
                }
            }

            // find new attributes
            var names = _prospectFilterAttributes.Attributes.Select(x => x.Name).ToArray();
            _tempFilterAttributes.Attributes.Clear();

            foreach (var attribute in incomingFilterAttributes.Attributes)
            {
                if (names.Contains(attribute.Name) == false)
                {
                    _tempFilterAttributes.Attributes.Add(attribute);
                }
            }
            
            // add new attributes 
            if (_tempFilterAttributes.Attributes.Any())
            {
                _prospectFilterAttributes.Attributes.AddRange(_tempFilterAttributes.Attributes);
            }

            _prospectFilterAttributes.Source = string.Join(" / ", sources);
        }


        /// <summary>
        /// Widens existingAttr in place using newAttr; newAttr itself is not changed. STRING values
        /// become the union of both arrays, existing entries first. LONG and DECIMAL ranges grow to
        /// cover both: existing 10..50 with incoming 5..40 becomes 5..50. Any other ValueType is
        /// only logged.
        /// </summary>
        private void CheckPrimitiveAttribute(FilterAttribute newAttr, FilterAttribute existingAttr)
        {
            switch (newAttr.ValueType)
            {
                case "STRING":
                    var newStringAttr = JArray.FromObject(newAttr.Value);
                    var existingStringAttr = JArray.FromObject(existingAttr.Value);
                    existingAttr.Value = JArray.FromObject(existingStringAttr.Union(newStringAttr));
                    break;
                case "LONG":
                    // These locals are the same Range objects as on the attributes, so the
                    // assignments below change existingAttr directly.
                    var incomingLongVal = newAttr.Range;
                    var existingLongVal = existingAttr.Range;

                    // Min and Max are converted before comparing, so values stored as strings or
                    // other numeric types compare numerically.
                    if (Convert.ToInt64(existingLongVal.Min) > Convert.ToInt64(incomingLongVal.Min))
                    {
                        existingAttr.Range.Min = newAttr.Range.Min;
                    }

                    if (Convert.ToInt64(existingLongVal.Max) < Convert.ToInt64(incomingLongVal.Max))
                    {
                        existingAttr.Range.Max = newAttr.Range.Max;
                    }
                    break;
                case "DECIMAL":
                    var incomingVal = newAttr.Range;
                    var existingval = existingAttr.Range;

                    if (Convert.ToDecimal(existingval.Min) > Convert.ToDecimal(incomingVal.Min))
                    {
                        existingAttr.Range.Min = newAttr.Range.Min;
                    }

                    if (Convert.ToDecimal(existingval.Max) < Convert.ToDecimal(incomingVal.Max))
                    {
                        existingAttr.Range.Max = newAttr.Range.Max;
                    }
                    break;
                default:
                    Debug.Log("Unhandled Type " + newAttr.ValueType);
                    break;
            }
        }
        
        #endregion

        #region RUN_FILTER
        
        /// <summary>
        /// Sends the query as given, with no placeholder substitution. The handler receives the
        /// original value together with the ids and the success flag.
        /// </summary>
        public void RunCosmosCuttingsRangeFilter(CloudFilterHandler<CuttingsFilterValue> filterHandler, CuttingsFilterValue value, QueryParameterDto[] filter)
        {
            SessionManager.Instance.WebClient.Filter(filter, (req, res) =>
            {
                OnGotFilterResult(req, res, (result, success) =>
                {
                    filterHandler.OnGotResults(value, result, success);
                });
            });
            
        }
        
        /// <summary>
        /// "$VALUE$" placeholders are filled from the range's From and To, then the ids from the
        /// response go to the handler with the same range value.
        /// </summary>
        public void RunCosmosRangeFilter(CloudFilterHandler<Pres.Utils.FloatRange> filterHandler, Pres.Utils.FloatRange value, QueryParameterDto[] filter)
        {
            var convertedFilter = ReplaceDynamicRangeFilterValues(filter, value);

            SessionManager.Instance.WebClient.Filter(convertedFilter, (req, res) =>
            {
                OnGotFilterResult(req, res, (result, success) =>
                {
                    filterHandler.OnGotResults(value, result, success);
                });
            });
        }

        /// <summary>
        /// Entries whose value contains "$VALUE$" are replaced with value.True before the query is
        /// sent.
        /// </summary>
        public void RunCosmosBooleanFilter(CloudFilterHandler<BooleanToggle> filterHandler, BooleanToggle value, QueryParameterDto[] filter)
        {
            var convertedFilter = ReplaceDynamicBoolFilterValues(filter, value);
            
            SessionManager.Instance.WebClient.Filter(convertedFilter, (req, res) =>
            {
                OnGotFilterResult(req, res, (result, success) =>
                {
                    filterHandler.OnGotResults(value, result, success);
                });
            });
        }

        /// <summary>
        /// A template with an "INITIAL" logical operator goes through GenericFilter, and all others
        /// go through Filter. Either way, the result goes to the handler with the string value.
        /// </summary>
        public void RunCosmosListFilter(CloudFilterHandler<string> filterHandler, string value, QueryParameterDto[] filter)
        {
            var convertedFilter = ReplaceDynamicListFilterValues(filter, value);
            if (filter.Any(x => x.LogicalOperator.Equals("INITIAL", StringComparison.CurrentCultureIgnoreCase)))
            {
                SessionManager.Instance.WebClient.GenericFilter(convertedFilter, (req, res) =>
                {
                    OnGotFilterResult(req, res, (result, success) =>
                    {
                        filterHandler.OnGotResults(value, result, success);
                    });
                });
            }
            else
            {
                SessionManager.Instance.WebClient.Filter(convertedFilter, (req, res) =>
                {
                    OnGotFilterResult(req, res, (result, success) =>
                    {
                        filterHandler.OnGotResults(value, result, success);
                    });
                });
            }
            
            
        }

        public void RunCosmosSpatialFilter(CloudFilterHandler<NameGeoValue> filterHandler, NameGeoValue value, QueryParameterDto[] filter)
        {
            var convertedFilter = ReplaceDynamicSpatialFilterValues(filter, value);
            
            SessionManager.Instance.WebClient.Filter(convertedFilter, (req, res) =>
            {
                OnGotFilterResult(req, res, (result, success) =>
                {
                    filterHandler.OnGotResults(value, result, success);
                });
            });
        }

        
        #endregion

        #region REPLACE_DYNAMIC_VALUES
        /// <summary>
        /// For an "INITIAL" template, the value is written into the second entry's first sub-query,
        /// and the caller's array is changed and returned. That template must have at least two
        /// entries and a sub-query on the second. Other templates are copied entry by entry with
        /// "$VALUE$" replaced as text: "name = $VALUE$" with "abc" gives "name = abc". Sub-queries
        /// are not carried into the copy.
        /// </summary>
        private QueryParameterDto[] ReplaceDynamicListFilterValues(QueryParameterDto[] dynamicQuery, string value)
        {
            if (dynamicQuery.Any(x => x.LogicalOperator.Equals("INITIAL", StringComparison.CurrentCultureIgnoreCase)))
            {
                dynamicQuery[1].SubQuery[0].Value = value;
                return dynamicQuery;
            }
            
            var newFilter = new QueryParameterDto[dynamicQuery.Length];
            for (int i = 0; i < dynamicQuery.Length; i++)
            {
                var filter = dynamicQuery[i];
                var nested = filter.SubQuery;
                string val = string.Empty;
                if (filter.Value.ToString().Contains("$VALUE$"))
                {
                    val = filter.Value.ToString().Replace("$VALUE$", value);
                }
                else
                {
                    val = filter.Value.ToString();
                }

                newFilter[i] = new QueryParameterDto(filter.LogicalOperator, filter.PropertyName, filter.ComparisonOperator, val);
            }

            return newFilter;
        }

        /// <summary>
        /// The whole value is replaced by value.True rather than substituted as text. Entries
        /// without the placeholder keep their original value object; sub-queries are not carried
        /// over.
        /// </summary>
        private QueryParameterDto[] ReplaceDynamicBoolFilterValues(QueryParameterDto[] dynamicQuery, BooleanToggle value)
        {
            var newFilter = new QueryParameterDto[dynamicQuery.Length];
            for (int i = 0; i < dynamicQuery.Length; i++)
            {
                var filter = dynamicQuery[i];
                var nested = filter.SubQuery;
                object val;
                if (filter.Value.ToString().Contains("$VALUE$"))
                {
                    val = value.True;
                }
                else
                {
                    val = filter.Value;
                }

                newFilter[i] = new QueryParameterDto(filter.LogicalOperator, filter.PropertyName, filter.ComparisonOperator, val);
            }

            return newFilter;
        }

        /// <summary>
        /// Only values exactly equal to "$VALUE$" are replaced. With From 2 and To 8, a "&gt;"
        /// entry becomes 2 and a "&lt;" entry becomes 8. Top-level entries matching neither keep
        /// their value as a string. In a sub-query, only entries matching one of the two cases are
        /// written into the copy.
        /// </summary>
        private QueryParameterDto[] ReplaceDynamicRangeFilterValues(QueryParameterDto[] dynamicQuery, Pres.Utils.FloatRange value)
        {
            var newFilter = new QueryParameterDto[dynamicQuery.Length];
            for (int i = 0; i < dynamicQuery.Length; i++)
            {
                var filter = dynamicQuery[i];
                if (filter.SubQuery != null)
                {
                    var subs = new QueryParameterDto[filter.SubQuery.Length];
                    object val = string.Empty;
                    for (int j = 0; j < filter.SubQuery.Length; j++)
                    {
                        var sub = filter.SubQuery[j];
                        if (sub.ComparisonOperator != null && sub.ComparisonOperator.Equals(">") && sub.Value.Equals("$VALUE$"))
                        {
                            val = value.From;
                            subs[j] = new QueryParameterDto(filter.SubQuery[j].LogicalOperator, filter.SubQuery[j].PropertyName, filter.SubQuery[j].ComparisonOperator, val);
                        }

                        if (sub.ComparisonOperator != null && sub.ComparisonOperator.Equals("<") && sub.Value.Equals("$VALUE$"))
                        {
                            val = value.To;
                            subs[j] = new QueryParameterDto(filter.SubQuery[j].LogicalOperator, filter.SubQuery[j].PropertyName, filter.SubQuery[j].ComparisonOperator, val);
                        }
                        
                    }
                    // Entries with a sub-query are rebuilt through the constructor that takes the
                    // sub-query array and no property name or value.
                    newFilter[i] = new QueryParameterDto(filter.LogicalOperator, filter.ComparisonOperator, subs);
                }
                else
                {
                    object val = string.Empty;
                    if (filter.ComparisonOperator != null && filter.ComparisonOperator.Equals(">") && filter.Value.Equals("$VALUE$"))
                    {
                        val = value.From;
                    } else if (filter.ComparisonOperator != null && filter.ComparisonOperator.Equals("<") && filter.Value.Equals("$VALUE$"))
                    {
                        val = value.To;
                    }
                    else
                    {
                        val = filter.Value.ToString();
                    }

                    newFilter[i] = new QueryParameterDto(filter.LogicalOperator, filter.PropertyName, filter.ComparisonOperator, val);
                }
            }

            return newFilter;
        }

        /// <summary>
        /// The value text is put into the template, and the result must parse as a JSON object,
        /// which becomes the query value. Entries without the placeholder keep their original
        /// value.
        /// </summary>
        private QueryParameterDto[] ReplaceDynamicSpatialFilterValues(QueryParameterDto[] dynamicQuery, NameGeoValue value)
        {
            var newFilter = new QueryParameterDto[dynamicQuery.Length];
            for (int i = 0; i < dynamicQuery.Length; i++)
            {
                var filter = dynamicQuery[i];
                var nested = filter.SubQuery;
                object val = filter.Value;
                if (filter.Value.ToString().Contains("$VALUE$"))
                {
                    val = JObject.Parse(filter.Value.ToString().Replace("$VALUE$", value.Value));
                }
                else
                {
                    val = filter.Value;
                }

                newFilter[i] = new QueryParameterDto(filter.LogicalOperator, filter.PropertyName, filter.ComparisonOperator, val);
            }
            
            return newFilter;
        }
        #endregion

        
        private readonly List<Guid> _resultCache = new List<Guid>();

        /// <summary>
        /// A null or failed response reports (null, false). Otherwise the ids in the response's
        /// result field are passed on with true.
        /// </summary>
        private void OnGotFilterResult(HTTPRequest req, HTTPResponse res, Action<Guid[], bool> result)
        {
            if (res == null || !res.IsSuccess)
            {
                result.Invoke(null, false);
                return;
            }
            
            var model = JsonConvert.DeserializeObject<GetFilterResultModel>(res.DataAsText);
            result.Invoke(model.result, true);
        }
        #endregion

        /// <summary>
        /// Same as the full overload, with no content-type list, so only the ids decide which map
        /// objects match.
        /// </summary>
        public void ApplyFilterResult(DataType dataType, Guid filterId, Guid[] ids)
        {
            ApplyFilterResult(dataType, new List<string>(), filterId, ids);
        }
        
        /// <summary>
        /// A null ids array is treated as empty. A filter found in this content is registered as
        /// active, with ids.Length as its result count, only the first time. Later results for it
        /// leave the stored count as it was. Then each map object's match flag for this filter is
        /// set and the change event is raised.
        /// </summary>
        public void ApplyFilterResult(DataType dataType, List<string> contentTypes, Guid filterId, Guid[] ids)
        {
            ids = ids ?? Array.Empty<Guid>();
            if (ContentManager.Instance.TryGetDataTypeContent(dataType, out var content))
            {
                var dFilterModelToProcess = content.Filters.AllLegacy.Where(x => x.Id == filterId).ToList();
                var cFilterModelToProcess = content.Filters.AllNew.Where(x => x.Id == filterId).ToList();

                if (dFilterModelToProcess.Any() || cFilterModelToProcess.Any())
                {
                    if (!_activeFilterDictionary.ContainsKey(filterId))
                    {
                        _activeFilterDictionary.Add(filterId, dataType);
                        _activeFilterResultCount.Add(filterId, ids.Length);
                        OnFilterToggled?.Invoke();
                    }
                }
                
                foreach (MapObject mapObject in content.MapObjects)
                {
                    bool hasMatch = false;
                    // With contentTypes ["A"] and ids [g1], an object of type B matches, a type A
                    // object with id g1 matches, and any other type A object does not. The type
                    // test runs inside the id loop, so empty ids match nothing.
                    for (var i = 0; i < ids.Length; i++)
                    {
                        if (contentTypes.Any() && !contentTypes.Contains(mapObject.ContentType))
                        {
                            hasMatch = true;
                        }
                        
                        if (ids[i].Equals(mapObject.ContentId))
                        {
                            hasMatch = true;
                        }
                    }
                    
                    mapObject.SetFilterMatch(filterId, hasMatch);
                }
                
                TryInvokeFilterChange();
            }
        }


        /// <summary>
        /// Active-filter tracking is removed only when the filter still exists in the content.
        /// Every map object is then marked as matching and redrawn, and both events are raised so
        /// saved settings and the panel update.
        /// </summary>
        public void ResetFilter(DataType dataType, Guid filterId)
        {
            if (!ContentManager.Instance.TryGetDataTypeContent(dataType, out var content))
            {
                return;
            }
            
            var dFilterModelToProcess = content.Filters.AllLegacy.Where(x => x.Id == filterId).ToList();
            var cFilterModelToProcess = content.Filters.AllNew.Where(x => x.Id == filterId).ToList();

            if (dFilterModelToProcess.Any() || cFilterModelToProcess.Any())
            {
                if (_activeFilterDictionary.ContainsKey(filterId))
                {
                    _activeFilterDictionary.Remove(filterId);
                    _activeFilterResultCount.Remove(filterId);
                }
            }
            
            SetFilterMatch(content, filterId);

            TryInvokeFilterChange();
            OnFilterToggled?.Invoke();
        }

        /// <summary>
        /// Like ResetFilter, but leaves active-filter tracking unchanged.
        /// </summary>
        public void ResetBelnezaFilter(DataType dataType, Guid filterId)
        {
            if (!ContentManager.Instance.TryGetDataTypeContent(dataType, out var content))
            {
                return;
            }
            SetFilterMatch(content, filterId);

            TryInvokeFilterChange();
            OnFilterToggled?.Invoke();
        }

        /// <summary>
        /// Setting the flag to true clears this filter's effect on every map object in the content;
        /// each object is then redrawn.
        /// </summary>
        private void SetFilterMatch(DataTypeContent content, Guid filterId)
        {
            foreach (MapObject mapObject in content.MapObjects)
            {
                mapObject.SetFilterMatch(filterId, true);
                mapObject.RefreshVisualization();
            }
        }

        /// <summary>
        /// New filters are checked before legacy ones. Returns an empty string when the content is
        /// not loaded or no filter has this id.
        /// </summary>
        private string GetFilterName(Guid filterId, DataType dataType)
        {
            string filterName = string.Empty;
            
            if (!ContentManager.Instance.TryGetDataTypeContent(dataType, out var content))
            {
                return string.Empty;
            }
            
            var dFilterModelToProcess = content.Filters.AllNew.FirstOrDefault(x => x.Id == filterId);
            var cFilterModelToProcess = content.Filters.AllLegacy.FirstOrDefault(x => x.Id == filterId);

            if (dFilterModelToProcess != null)
            {
                filterName = dFilterModelToProcess.Name;
            }
            else if (cFilterModelToProcess != null)
            {
                filterName = cFilterModelToProcess.Name;
            }

            return filterName;
        }

        /// <summary>
        /// Counts tracked active filters whose stored DataType equals the given one.
        /// </summary>
        public int GetActiveFilterCount(DataType dataType)
        {
            var relevantActiveFilters = _activeFilterDictionary.Values.Where(x => x == dataType).ToList();
            return relevantActiveFilters.Count;
        }
        
        public void ResetAllFilters()
        {
            ResetAllAdvanceFilters();
            ResetAllLegacyFilters();
        }

        #region ACTIVE_FILTER_TRACKING

        /// <summary>
        /// Both dictionaries are keyed by filter id. ApplyFilterResult adds to them together, and
        /// the removal paths remove from both.
        /// </summary>
        private Dictionary<Guid, DataType> _activeFilterDictionary = new Dictionary<Guid, DataType>();
        private Dictionary<Guid, int> _activeFilterResultCount = new Dictionary<Guid, int>();

        /// <summary>
        /// Handler for OnFilterRemovedFromPanel. It drops the id from both tracking dictionaries
        /// and tells listeners; missing ids are ignored.
        /// </summary>
        private void RefreshActiveFilters(Guid obj)
        {
            _activeFilterDictionary.Remove(obj);
            _activeFilterResultCount.Remove(obj);
            OnFilterToggled?.Invoke();
        }

        /// <summary>
        /// One entry for each tracked filter. The name is empty if the filter is no longer in its
        /// content, and the count is 0 when no result count was stored.
        /// </summary>
        public List<ActiveFilterInfo> GetActiveFilterInfo()
        {
            var activeFilterInfo = new List<ActiveFilterInfo>();
            
            foreach (var entry in _activeFilterDictionary)
            {
                string filterName = GetFilterName(entry.Key, entry.Value);
                _activeFilterResultCount.TryGetValue(entry.Key, out var count);
                activeFilterInfo.Add(new ActiveFilterInfo {Name = filterName, ResultCount = count, DataType = entry.Value});
            }

            return activeFilterInfo;
        }

        #endregion
    }
    
}
