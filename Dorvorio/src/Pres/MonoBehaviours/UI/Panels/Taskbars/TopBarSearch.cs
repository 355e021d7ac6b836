/*
 * Search box in the top bar that widens while hovered or focused and shows a results list under
 * it. Hover and selection feed a DelayedBool whose IsOn change calls SetSearchFieldExpanded, which
 * tweens the width and shows or hides the list. Ending an edit queries the search manager and
 * stores the features. Results are shown when the forward geocoder reports a response: stored
 * domain features win over Mapbox features. Each result becomes a labeled action that moves the
 * camera to its rect. Init must run first, since it creates the DelayedBool that
 * RefreshShowClearButton reads.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Search;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.SearchWidget;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Mapbox.Examples;
using Mapbox.Geocoding;
using Mapbox.Unity.Utilities;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    public class TopBarSearch : MonoBehaviour
    {
        /// <summary>
        /// Set by the pointer enter and exit events that Init adds to the input field.
        /// </summary>
        private readonly BoolWatchable _searchFieldIsHovered = new BoolWatchable();
        
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ??= gameObject.GetComponent<RectTransform>();
        [Header("Search field")]
        [SerializeField] private TMPro.TMP_InputField _inputField;
        [SerializeField] private SelectableWatcher _inputSelectableWatcher;
        [SerializeField] private Image _searchIcon;
        [SerializeField] private Button _clearSearchButton;

        [Header("Search results container")]
        [SerializeField] private TweenHeightElement _resultsListOuter;
        [SerializeField] private SearchResultsLayout _resultsTableView;
        [SerializeField] private VerticalLayoutGroup _layoutGroup;
        [SerializeField] private Image _resultsBg;

        [SerializeField] private TMPro.TMP_Text _noResultsText;
        
        [SerializeField] private ForwardGeocodeUserInput _forwardGeocoder;
        
        [Space]
        [SerializeField] private TMPro.TMP_Text _itemTextReference;

        [Header("Icons")]
        [SerializeField] private Sprite _mapResultIcon;

        private DelayedBool _showSearchFieldDelay;
        private bool _hasSearchResult;
        /// <summary>
        /// The collapsed width is the taskbar height, so collapsed the field is a square of that
        /// size.
        /// </summary>
        private float _searchFieldExpandedSize = 200f;
        /// <summary>
        /// Container height used when there are no results, in place of the calculated list height.
        /// </summary>
        private float _noResultsContainerHeight = 20f;
        private ISearchManager _searchMan;
        private FeatureCollection _foundGeometries;
        private ForwardGeocodeResponse _mapboxResult;
        private Tweener _widthTweener;
        private readonly List<SearchResult> _resultsCache = new List<SearchResult>();

        private void RefreshShowSearchField()
        {
            // The field counts as wanted while hovered or focused; the value goes through the
            // DelayedBool rather than straight to SetSearchFieldExpanded.
            _showSearchFieldDelay.Set(_searchFieldIsHovered || _inputSelectableWatcher.IsSelected, true);
        }

        private float TaskbarHeight => AppManagers.UiManager.Instance.Canvases.MainCanvas.MainTaskbar.BaseHeight;

        private float _searchFieldMinimizedSize => TaskbarHeight;
        
        public void Init()
        {
            // Must be created before ClearSearchResults below, because RefreshShowClearButton
            // reads IsOn.
            _showSearchFieldDelay = new DelayedBool(.2f, .5f);
            _showSearchFieldDelay.IsOn.OnChanged += SetSearchFieldExpanded;
            
            ClearSearchResults();

            _searchMan = SearchManager.GetManager();

            _forwardGeocoder.OnGeocoderResponse += OnGeocoderResponseReceived;

            // A change in either hover or focus re-evaluates whether the field should be expanded.
            foreach (var watchable in new[] {_searchFieldIsHovered, _inputSelectableWatcher.IsSelected})
            {
                watchable.OnValueChanged += RefreshShowSearchField;
            }
            
            _inputField
                .EnsureComponent<EventTrigger>()
                .SetHoverEvents(_searchFieldIsHovered.Set);
            
            // Typing only refreshes the clear button; the search itself runs on end edit.
            _inputField.onValueChanged.AddListener(SearchInputChanged);
            _inputField.onEndEdit.AddListener(PerformSearch);
            
            _clearSearchButton.onClick.AddListener(ClearSearchResults);

            // Starts collapsed with a zero-length tween so nothing animates on startup.
            SetSearchFieldExpanded(false, false);
            
            _resultsListOuter.MaxExpandedHeight = 500f;
            _resultsListOuter.SetExpandedImmediate(false);
        }

        public void SetTheme(IUiStyle style)
        {
            _inputField.SetSelectableColors(SelectableStyle.Standard);
            _clearSearchButton.transition = Selectable.Transition.None;

            _resultsBg.color = style.WidgetBackgroundColor;
            
            _resultsTableView.StyleTableView(style);
            _noResultsText.StyleText(TextType.Regular);
            _itemTextReference.StyleText(TextType.Regular);
        }

        private void SetSearchFieldExpanded(bool expanded) => SetSearchFieldExpanded(expanded, true);

        private void SetSearchFieldExpanded(bool expanded, bool tween)
        {
            _widthTweener?.Kill();

            // Height stays at the taskbar height; only the width changes, over 0.2s or at once
            // when tween is false.
            _widthTweener = RectTr.DOSizeDelta(
                new Vector2(
                    expanded 
                        ? _searchFieldExpandedSize 
                        : _searchFieldMinimizedSize,
                    TaskbarHeight),
                tween ? .2f : 0);

            bool showResultsList = expanded && _hasSearchResult;

            // The list opens only after the widening tween finishes, and only if a result is
            // already known.
            if (expanded && showResultsList)
            {
                _widthTweener.OnComplete(_resultsListOuter.Show);
            }
            
            if (!expanded)
            {
                // Collapsing hides the list at once, without waiting for the width tween.
                _resultsListOuter.Hide();
            }
            
            RefreshShowClearButton();
        }

        private void SearchInputChanged(string text)
        {
            RefreshShowClearButton();
        }
        
        private void PerformSearch(string text)
        {
            // Blank or whitespace text still clears the list but runs no query.
            var validSearch = !text.IsNullOrWhitespace();
            
            _resultsTableView.ClearList();
            
            if (validSearch)
            {
                // The features are only stored here; the list is built in SearchResultAction when
                // the geocoder responds.
                _foundGeometries = _searchMan.Search(_inputField.text, SearchOptions.CONTAINS);
            }
        }

        private void OnGeocoderResponseReceived(ForwardGeocodeResponse response)
        {
            _mapboxResult = response;
            SearchResultAction();
        }

        private void SearchResultAction()
        {
            // A result from either source counts as a hit.
            _hasSearchResult = _foundGeometries.Features.HasAny() || _mapboxResult.Features.HasAny();

            if (_hasSearchResult)
            {
                // Domain features take precedence; Mapbox features are listed only when the domain
                // search found nothing.
                if (_foundGeometries.Features.HasAny())
                {
                    GetDomainResult();
                }
                else
                {
                    GetMapboxResult();
                }
            }
            else
            {
                // Opens the container with the no-results message at its fixed height.
                SetResultsContainerExpanded(true, 0, 0, hasResults: false);
            }
        }


        private void GetDomainResult()
        {
            // Cleared first so rows from an earlier search do not carry over.
            _resultsCache.Clear();
            foreach (var feature in _foundGeometries.Features)
            {
                var r = SearchUtils.BoundsAround(feature.Geometry);

                // The largest estimated marker size across all found geometry types, so every rect
                // grows to the same minimum size.
                var markerPixelSize =
                    (from x in _foundGeometries.Features select x.Geometry into geo select geo.Type).Select(
                            val => SearchUtils.GetEstimatedSize(val.ToString()))
                        .Max();
                // Padding is zero or negative, so after subtracting it from the size and adding half
                // of it to the position each bound grows around its centre to at least the marker
                // size. With width 10 and size 30, padding is -20, and the rect becomes 30 wide and
                // starts 10 units further left.
                var padding = new Vector2(
                    r.width - Mathf.Max(markerPixelSize, r.width),
                    r.height - Mathf.Max(markerPixelSize, r.height));
                r.size -= padding;
                r.position += padding * .5f;

                // The feature's Name property, formatted as a string, becomes the row label.
                var name = $"{feature.Properties["Name"]}";
                
                // If we want to filter our search data by parameter, please convert the objectnames into enums
                var searchType = feature.Properties["SearchParameter"].ToString();
                    
                // Need to type check until Gemeente, Haus, etc formally become a part of the domain
                var dataType = feature.Properties["Source"].ToString().GetDataType();
                
                var result = new SearchResult(name, dataType, r);
                
                _resultsCache.Add(result);
            }

            // Each row's action moves the camera to that result's rect.
            OpenSearchResults(
                _resultsCache.Select(r => new LabeledAction(r.Label, r.Type.Sprite(), () =>
                {
                    CameraManager.Instance.MoveToRect(r.Coordinate);
                })).ToArray());
        }

        private void GetMapboxResult()
        {
            // A new list is built each time; the shared cache is not used for Mapbox rows.
            var mapboxResult = new List<SearchResult>();

            var mapboxResultLength = _mapboxResult.Features.Count;
            for (int i = 0; i < mapboxResultLength; i++)
            {
                var mapboxObject = _mapboxResult.Features[i];

                var bounds = mapboxObject.Bbox;
                var center = mapboxObject.Center;
                
                var r = Rect.zero;

                // The feature's bounding box is used when present; otherwise a rect is built from
                // its centre point projected to world space and taken on the x/z plane.
                if (bounds.HasValue)
                {
                    r = SearchUtils.BoundsAround(bounds.Value);
                }
                else
                {
                    var lonlat = new LatLonCoordinate(center.x, center.y);
                    r = RectExtensions.CreateFrom(AppManagers.MapManager.Instance.GeoToWorldPosition(lonlat.ToVector2D()).ToVector2xz());
                }
                
                var name = mapboxObject.PlaceName;
                // Every Mapbox row gets this data type, but its row icon is _mapResultIcon, not
                // the type's sprite.
                var searchType = DataType.DorvorioGlyph;
                var result = new SearchResult(name, searchType, r);

                mapboxResult.Add(result);
            }

            OpenSearchResults(mapboxResult.Select(r => new LabeledAction(r.Label, _mapResultIcon, () => CameraManager.Instance.MoveToRect(r.Coordinate))).ToArray());
        }


        private void OpenSearchResults(LabeledAction[] results)
        {
            _hasSearchResult = results.HasContent();

            if (_hasSearchResult)
            {
                _resultsTableView.InitLayout(results);

                var visible = true;
                // List height comes from the layout group for this row count; width is the widest
                // label measured with _itemTextReference.
                var expandedHeight = _layoutGroup.CalculateLayoutHeight(results.Length);
                var width = results.GetMaxWidth(_itemTextReference);

                SetResultsContainerExpanded(visible, expandedHeight, width, _hasSearchResult);
            }
            else
            {
                _resultsTableView.ClearList();
                SetResultsContainerExpanded(true, 0, 0, hasResults: _hasSearchResult);
            }
            
            RefreshShowClearButton();

            // A click outside both the list and the search field hides the list.
            InputHandler.Instance.SetClickOutside(
                _resultsListOuter.Hide,
                new[] {_resultsListOuter.RectTr, _rectTr});
        }
        
        private void SetResultsContainerExpanded(bool visible, float expandedHeight, float maxItemWidth, bool hasResults)
        {
            if (!hasResults)
            {
                expandedHeight = _noResultsContainerHeight;
            }
            
            // Example: widest item 250 and horizontal padding 10 give 264, which exceeds 200, so
            // the extra width is min(120, 64) = 64; with a widest item of 400 the extra is capped
            // at 120; with 150 it is 0.
            maxItemWidth += _layoutGroup.GetPadding(AlignmentAxis.Horizontal) + 4;
            
            var hasWiderItems = maxItemWidth > _searchFieldExpandedSize;

            _resultsListOuter.ExpandedWidth = hasWiderItems
                ? Mathf.Min(120, maxItemWidth - _searchFieldExpandedSize)
                : 0f;
            _resultsListOuter.ExpandedHeight = expandedHeight;
            _resultsListOuter.SetExpanded(visible);
            // The message shows only when the container is visible and empty; the table shows only
            // when there are results.
            _noResultsText.gameObject.SetActive(visible && !hasResults);
            _resultsTableView.gameObject.SetActive(hasResults);

            if (visible)
            {
                // OpenSearchResults registers a click-outside handler again after this call, that
                // time also listing the search field's rect.
                InputHandler.Instance.SetClickOutside(_resultsListOuter.Hide, _resultsListOuter.RectTr);
            }

            RefreshShowClearButton();
        }
        
        private void ClearSearchResults()
        {
            // Clearing the text raises onValueChanged, which also refreshes the clear button.
            _inputField.text = "";
            _resultsListOuter.Hide();
            _resultsTableView.ClearList();
            _hasSearchResult = false;
            RefreshShowClearButton();
        }
        
        private void RefreshShowClearButton()
        {
            // Shown only while the field is expanded and there is either a result or non-blank
            // text.
            _clearSearchButton.gameObject.SetActive(
                _showSearchFieldDelay.IsOn &&  (_hasSearchResult || !_inputField.text.IsNullOrWhitespace()));
        }
    }
}
