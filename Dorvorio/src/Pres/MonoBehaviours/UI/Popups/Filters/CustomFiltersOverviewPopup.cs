/*
 * Popup listing the available custom filters, with a button that opens the advanced filter modal.
 * The filter list, single-filter updates and the loading flag from FilterManager are subscribed
 * once in InitBase. Each show redraws from the cached list and asks the manager to fetch filters
 * from the cloud. SetLayout turns filter specs into row models and either fills the table or shows
 * the empty-list text.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Filters
{
    public class CustomFiltersOverviewPopup : PopupPanel
    {
        [Space] [SerializeField] CustomFiltersOverviewLayout _layout;
        [SerializeField] Button _createFilterButton;

        [Space] [SerializeField] UIManagerProgressBarLoop _loadingBar;
        [SerializeField] TMP_Text _noFiltersText;

        FilterSpecs[] _allFilters;
        FilterOverviewItemModel[] _models;

        bool _baseInitialized = false;

        void InitBase()
        {
            if (_baseInitialized) return;
            // The flag is set before the SetLayout call below, which calls InitBase again; that
            // nested call returns here instead of recursing.
            _baseInitialized = true;

            _createFilterButton.onClick.AddListener(()
                => UiManager.Instance.Canvases.MainCanvas.ModalsContainer
                    .Open<AdvancedFilterModal>().EditCustomModal = false);

            OnShow += ReloadLayout;
            // Hiding the popup clears the search, so the next show starts with the full list.
            OnHide += _layout.ClearSearch;
            
            _layout.ClearSearch();

            _loadingBar.gameObject.SetActive(false);
            FilterManager.Instance.OnAvailableNewFiltersUpdated += SetLayout;
            FilterManager.Instance.OnSingleFiltersUpdated += OnFilterUpdated;
            FilterManager.Instance.IsLoadingNewFilters.OnChanged += _loadingBar.gameObject.SetActive;
            
            SetLayout(FilterManager.Instance.CurrentAvailableFiltersSpec);
        }

        public void Init()
        {
            InitBase();
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _layout.SetTheme(style);
            _createFilterButton.StyleSelectable(style);
            _loadingBar.StyleProgressBarSubtile(style);
            _noFiltersText.StyleText();
        }


        void ReloadLayout()
        {
            SetLayout(FilterManager.Instance.CurrentAvailableFiltersSpec);
            // The cached list is drawn first; the cloud request may change it later through the
            // OnAvailableNewFiltersUpdated subscription.
            FilterManager.Instance.GetFiltersFromCloud();
        }

        void SetLayout(IEnumerable<FilterSpecs> filters)
        {
            SetLayout(filters.ToArray());
        }

        void SetLayout(FilterSpecs[] filters)
        {
            InitBase();
            // Identical input leaves the current rows and models untouched.
            if (_allFilters.EqualsCollection(filters)) return;
            _allFilters = filters;
            _models = _allFilters.Select(f => new FilterOverviewItemModel(f)).ToArray();

            // With an empty list, the table is hidden, the no-filters text is shown and the table
            // is not re-initialised.
            var hasContent = filters.HasContent();
            _layout.gameObject.SetActive(hasContent);
            _noFiltersText.gameObject.SetActive(!hasContent);
            
            if (hasContent) _layout.Init(_models);
        }        
        void OnFilterUpdated(FilterSpecs filterSpecs)
        {
            if (_models == null) return;
            // Matching by ContentId, an updated spec replaces the model's filter and activates it.
            // SetFilterVisibleInPanel deactivates it instead when its data type is not loaded.
            var model = _models.FirstOrDefault(m => m.Filter.ContentId == filterSpecs.ContentId);
            if (model == null) return;
            model.Filter = filterSpecs;
            model.SetFilterVisibleInPanel(true);
        }
    }
}
