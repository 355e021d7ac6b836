/*
 * Builds and maintains the filter list UI for one FilterCollection: it creates a controller prefab
 * for each filter model, groups them under collapsible sub-drawers per FilterSubSection, and shows
 * an active/loaded object counter and a reset button. Init stores the counter text and reset
 * button, then Subscribe wires the collection's events and replays its existing filters through
 * AddFilter. Later changes arrive through those events. Layout rebuilds and counter refreshes are
 * deferred to the next frame through InputHandler. OnDestroy detaches every handler that Init and
 * Subscribe attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using Dorvorio.Shared.Models.Internal.DataManagement;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel
{
    public class FilterCollectionController : MonoBehaviour
    {
        /// <summary>
        /// Filter controllers in creation order; SyncSubDrawers uses this order to place each
        /// sub-drawer after its first matching filter.
        /// </summary>
        private readonly List<IFilterController> _filters = new List<IFilterController>();

        /// <summary>
        /// One drawer per FilterSubSection, added and removed only inside SyncSubDrawers.
        /// </summary>
        private readonly Dictionary<FilterSubSection, SubDrawerRect> _categories = new Dictionary<FilterSubSection, SubDrawerRect>();

        private RectTransform _rectTr;
        private FilterCollection _filterCollection;
        private TMP_Text _countText;
        private Button _resetButton;

        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();
        /// <summary>
        /// Falls back to the enum default while no collection is bound, so the counter key in
        /// DirtyCounters still has a value.
        /// </summary>
        public DataType DataType => _filterCollection?.DataType ?? default(DataType);

        private void UpdateCanReset()
        {
            // The button is enabled when the collection is inactive or any legacy filter reports
            // CanReset; a null AllLegacy counts as nothing to reset.
            _resetButton.interactable = !_filterCollection.IsActive || (_filterCollection.AllLegacy?.Any(f => f.CanReset) ?? false);
        }

        public FilterCollectionController Init(FilterCollection filters, TMP_Text counterText, Button resetButton)
        {
            // Both fields must be set before Subscribe, because Subscribe calls UpdateCanReset and
            // DirtyCounters, which read them.
            _countText = counterText;
            _resetButton = resetButton;

            Subscribe(filters);

            var activeMapObjectCount = AppManagers.Singleton<AppManagers.ContentManager>.Instance.ActiveMapObjectCount;
            // The global active-object count also marks the counter dirty; OnDestroy removes this
            // handler.
            activeMapObjectCount.OnValueChanged += DirtyCounters;

            var verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();

            verticalLayoutGroup.padding = new RectOffset(4, 4, 4, 4);
            verticalLayoutGroup.spacing = 8;
            
            // Runs after Subscribe so that the controllers and drawers it has just created are
            // themed too.
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        private void Subscribe(FilterCollection filters)
        {
            // Detaches every handler from the previously bound collection so that rebinding does
            // not double-subscribe; passing null only does this step.
            if (_filterCollection != null)
            {
                _filterCollection.Content.OnMapObjectCollectionChanged -= DirtyCounters;
                _filterCollection.Content.OnActiveMapObjectsChanged -= DirtyCounters;
                _filterCollection.OnFilterAddedLegacy -= AddFilter;
                _filterCollection.OnRefreshSubSection -= RefreshSubDrawer;
                _filterCollection.OnValidFilterSubSectionsChanged -= SyncSubDrawers;
                _filterCollection.IsActive.OnValueChanged -= UpdateCanReset;
                _filterCollection.OnAnyLegacyFilterCanResetChanged -= UpdateCanReset;
            }

            _filterCollection = filters;
            if (filters != null)
            {
                filters.Content.OnMapObjectCollectionChanged += DirtyCounters;
                filters.Content.OnActiveMapObjectsChanged += DirtyCounters;
            
                filters.OnFilterAddedLegacy += AddFilter;
                filters.OnRefreshSubSection += RefreshSubDrawer;
                filters.OnValidFilterSubSectionsChanged += SyncSubDrawers;
                filters.IsActive.OnValueChanged += UpdateCanReset;
                filters.OnAnyLegacyFilterCanResetChanged += UpdateCanReset;
                
                // Replays filters that already exist, since OnFilterAddedLegacy fires only for
                // filters added later.
                foreach (var f in filters.AllLegacy)
                { 
                    AddFilter(f);
                }

                DirtyCounters();
                UpdateCanReset();
                SyncSubDrawers(filters.ValidFilterSubSections);
            }
        }

        public void SetTheme(IUiStyle style)
        {
            _countText?.StyleText(TextType.SmallLabel);
            _countText?.SetAlpha(0.5f);
            
            _resetButton.SetSelectableColors(SelectableStyle.Icon);

            foreach (var f in _filters)
            {
                f.SetTheme(style);
            }

            foreach (var c in _categories.Values)
            {
                c.SetTheme(style);
            }
        }

        private void AddFilter(IFilterModel filter)
        {
			// Picks the prefab by filter type, parents the new instance under this transform and
			// initialises it with the model cast to its concrete class; an unrecognised type
			// throws.
			IFilterController controller = filter.Type switch
            {
                FilterType.Boolean => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.BooleanFilterControllerPrefab, RectTr)
                    .Init(filter as BooleanFilterModel),
                FilterType.List => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.ListFilterControllerPrefab, RectTr)
                    .Init(filter as ListFilterModel),
                FilterType.Range => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.RangeFilterControllerPrefab, RectTr)
                    .Init(filter as RangeFilterModel),
                FilterType.CuttingsRange => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.CuttingsFilterControllerPrefab, RectTr)
                    .Init(filter as CuttingsFilterModel),
                FilterType.Spatial => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.SpatialFilterControllerPrefab, RectTr)
                    .Init(filter as SpatialFilterModel),
                FilterType.Advanced => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.AdvancedFilterController, RectTr)
                    .Init(filter as AdvancedFilterModel),
                FilterType.Custom => Instantiate(AppManagers.UiManager.Instance.UiContainer.Panels.CustomFilterPrefab, RectTr)
                    .Init(filter as FilterModel<bool, bool>),
                _ => throw new ArgumentOutOfRangeException()
            };

            _filters.Add(controller);

            // Drops the controller from the list when its model is deleted, so later sync and
            // refresh passes skip it.
            filter.OnDeleting += () => _filters.Remove(controller);
            DirtyCounters();
            RefreshDrawerLayout();
        }

        /// <summary>
        /// Deferred one frame so the layout is rebuilt after the new or removed children have
        /// settled.
        /// </summary>
        private void RefreshDrawerLayout() => InputHandler.Instance.CallNextFrame(() => LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr));

        private void RemoveCustomFilter(IFilterModel filter)
        {
            // Matches by model equality, so the first controller whose model equals the filter is
            // removed.
            var c = _filters.FirstOrDefault(f => f.Model.Equals(filter));
            if (c != null)
            {
                _filters.Remove(c);

                // The second test uses Unity's overloaded null check, so a controller whose
                // GameObject is already destroyed goes to the error branch.
                if (c is CustomFilterPrefab prefab && prefab != null)
                {
                    Destroy(prefab.gameObject);
                }
                else
                {
                    Debug.LogError("Custom filter prefab not found in filter collection controller!");
                }
            }
            DirtyCounters();
            RefreshDrawerLayout();
        }

        private void SyncSubDrawers(IEnumerable<FilterSubSection> sections)
        {
            // Without any filter controllers no drawer can be positioned, so the sync is skipped
            // entirely.
            if(_filters.Count == 0)
                return;

            var arr = sections as FilterSubSection[] ?? sections.ToArray();
            // The first callback creates a drawer for a section and keeps its loading indicator in
            // step with the section; the second unhooks that indicator, destroys the drawer if it
            // still exists and forgets the section.
            arr.SyncCollection(_categories.Keys.ToArray(_categories.Count),
                section =>
                {
                    var s = Instantiate(AppManagers.UiManager.Instance.PrefabContainer.UiContainer.SubDrawerRect, RectTr);
                    s.Init(section.Name);
                    s.SetIsLoading(section.IsLoading);
                    section.IsLoading.OnChanged += s.SetIsLoading;
                    _categories.Add(section, s);
                },
                section =>
                {
                    var s = _categories[section];
                    section.IsLoading.OnChanged -=s.SetIsLoading;
                    
                    if (s)
                    {
                        Destroy(s.gameObject);
                    }
                    _categories.Remove(section);

                }
            );

            // Every filter is first moved back to the root in list order, which undoes earlier
            // grouping before the drawers are placed again.
            foreach (var filter in _filters)
            {
                filter.RectTr.SetParent(RectTr);
                filter.RectTr.SetAsLastSibling();
                filter.UpdateNameLabel();
            }

            foreach (var section in arr)
            {
                IFilterController controller = null;
                foreach (var f in _filters)
                {
                    try
                    {
                        if(f.Model.FilterGroup == null)
                            continue;

                        // A filter belongs to a section when its group's ContentId equals the
                        // section Id; the first such filter in list order anchors the drawer.
                        if(!f.Model.FilterGroup.ContentId.Equals(section.Id))
                            continue;

                        controller = f;
                        break;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }
                }

                if (controller == null)
                {
                    Debug.LogError($"controller does not exist in SyncSubDrawers method for {section.Name}");
                    continue;
                }
                var indexOfFilter = _filters.IndexOf(controller);
                if (indexOfFilter == -1)
                {
                    Debug.LogError($"controller index not found in SyncSubDrawers method for {section.Name}");
                    continue;
                }

                var desiredIndex = indexOfFilter + 1;
                // The drawer goes right after its anchor filter, clamped to the last filter index.
                // With 3 filters and the anchor at index 1 the drawer moves to index 2; with the
                // anchor at index 2 the desired 3 clamps to 2.
                _categories[section].RectTr.SetSiblingIndex(Mathf.Clamp(desiredIndex, 0, _filters.Count - 1));
                // Moves the section's filters into the drawer, which is now in position.
                RefreshSubDrawer(section);
            }
        }

        private void RefreshSubDrawer(FilterSubSection subSection)
        {
            if(_categories == null)
                return;

            // Sections without a drawer are ignored, so refresh events for unsynced sections do
            // nothing.
            if (!_categories.ContainsKey(subSection))
            {
                return;
            }

            var group = _categories[subSection];
            foreach(var filter in subSection.Filters)
            {
                var controller = _filters.FirstOrDefault(f => f.Model.Equals(filter));
                if (controller == null)
                    continue;

                // Reparents into the drawer's layout; section filters without a controller are
                // skipped.
                controller.RectTr.SetParent(group.Layout);
                controller.UpdateNameLabel();
            }
        }

        /// <summary>
        /// The refresh is queued under a key built from DataType, so each collection's counter
        /// refresh has its own key.
        /// </summary>
        private void DirtyCounters() => InputHandler.Instance.CallNextFrameId($"filtercollectoncontroller_{DataType}", RefreshCounter);

        private void RefreshCounter()
        {
            if (_countText == null)
                return;

            var loaded = _filterCollection.Content.MapObjectCount;
            var active = _filterCollection.Content.ActiveMapObjectCount;
            // Shows one number when everything loaded is active, otherwise active/loaded: 300 of
            // 300 reads "300", while 120 of 300 reads "120/300".
            _countText.text = active == loaded ? active.ToString() : $"{active}/{loaded}";
        }

        [UsedImplicitly]
        private void OnEnable() => InputHandler.Instance.CallNextFrame(
            () => LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr));

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Subscribe(null) removes the collection handlers; the ContentManager handler from
            // Init has to be removed separately on the next line.
            Subscribe(null);
            AppManagers.Singleton<AppManagers.ContentManager>.Instance.ActiveMapObjectCount.OnValueChanged -= DirtyCounters;
        }
    }
}
