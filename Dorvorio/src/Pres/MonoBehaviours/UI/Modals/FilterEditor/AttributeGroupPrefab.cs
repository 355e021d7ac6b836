/*
 * Shows one collapsible group of attribute rows under a source heading. Init stores the row
 * models, works out their distinct content types, wires the expand toggle to PopulateScrollRect
 * and follows theme changes until the object is destroyed. Rows are instantiated lazily the first
 * time the group opens; after that, opening and closing only shows or hides them. Callers set
 * IsSearchActive and SearchString, and SetAttributeListItemFromName applies them as a
 * case-insensitive name filter, which is also reapplied whenever the group is toggled.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layouts;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    public class AttributeGroupPrefab : MonoBehaviour
    {
        [Header("Filter Components")] [SerializeField]
        private TMP_Text _filterSourceName;

        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private Toggle _openScrollRect;
        [SerializeField] private AttributeListItem _attributeListItem;
        [SerializeField] private Image _scrollRectImage;

        public ScrollRect AttributeMainScrolRect;
        public BoolWatchable IsOpenScrollRect;
        public bool isInitialized = false;
        public List<string> FilterContentTypes { get; set; }
        public bool IsSearchActive { get; set; }
        public string SearchString { get; set; }
        
        private readonly List<AttributeListItem> _instantiatedAttributeListItems = new List<AttributeListItem>();
        public List<AttributeListItemModel> AttributeListItems;

        /// <summary>
        /// Runs only once per instance because isInitialized is never reset, so later calls keep
        /// the first attribute list and source.
        /// </summary>
        private void InitBase(List<AttributeListItemModel> attribute, string source)
        {   
            if (isInitialized) return;
            // Removing the toggle's listeners first ensures PopulateScrollRect is attached only
            // once.
            Clear();
            IsSearchActive = false;
            SearchString = string.Empty;
            _scrollRect.gameObject.SetActive(false);
            _openScrollRect.gameObject.SetActive(false);
            AttributeListItems = attribute;
            _openScrollRect.gameObject.SetActive(true);
            // For example, content types "a", "b", "a" give ["a", "b"].
            FilterContentTypes = attribute.Select(item => item.FilterContentType).Distinct().ToList();
            IsOpenScrollRect = new BoolWatchable(false);
            // The toggle is set before the listener is added, so this first assignment does not
            // run PopulateScrollRect.
            _openScrollRect.isOn = IsOpenScrollRect.Value;
            _openScrollRect.onValueChanged.AddListener(PopulateScrollRect);
            _filterSourceName.text = source;
            isInitialized = true;
        }

        public void Init(List<AttributeListItemModel> attribute, string source)
        {
            // Emptying the tracked rows means the next opening builds a fresh set through
            // ActivateScrollRect's count check.
            _instantiatedAttributeListItems.Clear();
            InitBase(attribute, source);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            // Each group holds at most one theme handler, removed again in OnDestroy.
            ApplicationSettings.OnSetTheme -= OnThemeSet;
            ApplicationSettings.OnSetTheme += OnThemeSet;
        }

        private void OnThemeSet(ITheme theme) => SetTheme(theme.UiStyle);

        private void OnDestroy()
        {
            ApplicationSettings.OnSetTheme -= OnThemeSet;
        }

        private void SetTheme(IUiStyle style)
        {
            _openScrollRect.SetSelectableColors(SelectableStyle.Icon);
            _scrollRect.StyleScrollRect(style);
            
            GetComponent<Image>().color = new Color(0,0,0,0);
            _filterSourceName.color = style.UiMainFontColor;
        }

        /// <summary>
        /// Unity's Toggle raises onValueChanged only when the value actually changes, so
        /// PopulateScrollRect runs only on a real open or close.
        /// </summary>
        public void ToggleScrollRect(bool value)
        {
            _openScrollRect.isOn = value;
        }

        private void PopulateScrollRect(bool toggleValue)
        {
            IsOpenScrollRect.Value = toggleValue;
            // The arrow rotates to 0 degrees when open and 90 degrees when closed, over 0.1
            // seconds.
            _scrollRectImage.transform.DORotate(new Vector3(0f, 0f, IsOpenScrollRect ? 0 : 90),
                0.1f, RotateMode.Fast);
            if (IsOpenScrollRect)
                ActivateScrollRect();
            else
                DeactivateScrollRect();
            // Opening reactivates every row, so the search filter is applied again to hide rows
            // that do not match.
            if (IsSearchActive)
                SetAttributeListItemFromName();
        }

        private void ActivateScrollRect()
        {
            _scrollRect.gameObject.SetActive(true);
            // Rows are built only on the first opening and are reused afterwards.
            if (_instantiatedAttributeListItems.Count == 0)
            {
                InstantiateAttributeListItems();
            }
            else
            {
                SetAttributeListItemsActive(true);
            }
        }

        private void DeactivateScrollRect()
        {
            _scrollRect.gameObject.SetActive(false);
            SetAttributeListItemsActive(false);
        }

        private void InstantiateAttributeListItems()
        {
            foreach (var attributeListItem in AttributeListItems)
            {
                var prefabItem = Instantiate(_attributeListItem, _scrollRect.transform);
                prefabItem.Init(attributeListItem);

                // AttributeMainScrolRect must be assigned before the first opening to have any
                // effect, because rows are created only once.
                if (AttributeMainScrolRect != null)
                {
                    prefabItem.gameObject.AddComponent<ScrollBlockFixer>().ExternalScrollRect = AttributeMainScrolRect;
                }

                _instantiatedAttributeListItems.Add(prefabItem);
            }
        }

        private void SetAttributeListItemsActive(bool isActive)
        {
            foreach (var attributeListItem in _instantiatedAttributeListItems)
            {
                attributeListItem.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Both the name and the content type must match, because the same name can appear under
        /// several content types. Returns null when nothing matches or the rows have not been built
        /// yet.
        /// </summary>
        public AttributeListItem GetAttributeListItemFromContentType(string attributeName, string contentType)
        {
            return _instantiatedAttributeListItems.FirstOrDefault(x =>
                x.Attribute.Attribute.Name == attributeName && x.Attribute.FilterContentType == contentType);
        }

        /// <summary>
        /// The match is a case-insensitive substring test. For example, a search for "ID" shows
        /// "userId", and an empty search string shows every row, because Contains("") is true.
        /// </summary>
        public void SetAttributeListItemFromName()
        {
            if (IsSearchActive)
            {
                foreach (var item in _instantiatedAttributeListItems)
                {
                    var targetString = SearchString.ToLower();
                    var textString = item.Attribute.Attribute.Name.ToLower();
                    item.gameObject.SetActive(textString.Contains(targetString));
                }
            }
            else
            {
                foreach (var item in _instantiatedAttributeListItems)
                {
                    item.gameObject.SetActive(true);
                }
            }
        }

        public string GetFilterSource()
        {
            // An empty heading is reported as null rather than "".
            return string.IsNullOrEmpty(_filterSourceName.text) ? null : _filterSourceName.text;
        }

        private void Clear()
        {
            _openScrollRect.onValueChanged.RemoveAllListeners();
        }
    }
}
