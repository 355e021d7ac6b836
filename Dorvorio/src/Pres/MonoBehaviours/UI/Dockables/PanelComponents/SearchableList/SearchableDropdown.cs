/*
 * Combines a typed filter field with a scrollable TableView of options, acting as a dropdown whose
 * Value is the index into the original Options array. Options holds the full list;
 * _filteredOptions holds what the table shows, and _optionIndex maps each shown row back to its
 * original index. Initialization is lazy and happens once, through InitComponents, which SetTheme
 * and SetOptions both call. If the prefab references are missing, it builds the whole UI at
 * runtime. Typing opens the list and filters it; picking a row or pressing Enter goes through
 * SetValue, which records the original index, raises OnValueChanged on a change, closes the list
 * and restores the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Tacticsoft;
using Sirenix.OdinInspector;
using Dorvorio.Core.Filters;
using Sirenix.Utilities;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList
{
    public class SearchableDropdown : Selectable
    {
        [SerializeField]
        private Button _dropdownButton;
        [SerializeField]
        private TMP_InputField _inputField;
        [SerializeField]
        private TMP_Text _placeholderText;
        [SerializeField]
        private Image _dropdownArrow;
        [Space, SerializeField]
        private Image _contentBg;
        [SerializeField]
        private TweenHeightElement _contentHeightTweener;
        [SerializeField]
        private Canvas _tableViewOuterCanvas;
        [SerializeField]
        private TableView _tableView;
        [SerializeField]
        private ScrollRect _scrollRect;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();
        public RectTransform DropdownContent => _contentHeightTweener.RectTr;

        private static readonly string[] _emptyOptions = new string[0];

        public string[] Options { get; private set; } = _emptyOptions;
        public bool HasOptions => Options != null && Options.Length != 0;

        public bool IsInteractable
        {
            get => _inputField.interactable;
            set
            {
                _inputField.interactable = value;
                _dropdownButton.interactable = value;
                // Changing interactability always closes the list.
                SetOpen(false);
            }
        }

        /// <summary>
        /// Feeds the table through SearchableListDataSource; any change to it requests a table
        /// reload.
        /// </summary>
        private WatchableList<string> _filteredOptions = new();
        /// <summary>
        /// Maps a filtered row index to its index in Options; it is the identity mapping whenever
        /// the filter is reset.
        /// </summary>
        private Dictionary<int, int> _optionIndex = new();
        private List<string> _filterCache = new();
        private SearchableListDataSource _dataSource;
        public Action<int> OnValueChanged;
        /// <summary>
        /// Value is the index of the original option.
        /// </summary>
        public int Value { get; private set; } = -1;
        /// <summary>
        /// Text for the current Value as produced by ListFilterModel.GetFixedValue.
        /// </summary>
        public string ValueText => ListFilterModel.GetFixedValue(Options, Value);

        /// <summary>
        /// Fixed row height, shared by the data source and by the expanded-height calculation in
        /// SetOptions.
        /// </summary>
        public static float ElementHeight => 24f;

        private Action _onDestroying;

        /// <summary>
        /// True if the dropdown content is drawn above the field
        /// </summary>
        internal bool DrawReversed = false;

        private bool _isInitialized = false;

        /// <summary>
        /// Runs at most once; every later call returns immediately.
        /// </summary>
        private void InitComponents()
        {
            if (_isInitialized) return;
            _isInitialized = true;

            if (_dropdownButton == null)
            {
                print("SearchableDropdown is not initialized with prefab");
                
                var dropdownBg = UiSetupProvider.CreateUiElement<Image>("DropdownButton", RectTr);
                dropdownBg.type = Image.Type.Sliced;
                _dropdownButton = dropdownBg.gameObject.AddComponent<Button>();
                _dropdownButton.RectTr().Stretch();

                _inputField = Instantiate(AppManagers.UiManager.Instance.UiContainer.InputFieldTmp, _dropdownButton.RectTr());
                // remove the input field's background
                Destroy(_inputField.GetComponent<Image>());
                _inputField.RectTr().Stretch();
                _placeholderText = _inputField.placeholder.GetComponent<TMP_Text>();

                // right arrow
                var arrowImage = UiSetupProvider.NewImageObject("Arrow", _inputField.RectTr());
                var arrow = arrowImage.rectTransform;
                _dropdownArrow = arrowImage.GetComponent<Image>();
                _dropdownArrow.preserveAspect = true;
                arrow.pivot = new Vector2(1f, 0.5f);
                arrow.anchorMin = Vector2.right;
                arrow.anchorMax = Vector2.one;
                arrow.ResetOffset();
                arrow.anchoredPosition = Vector3.left * 5f;
                arrow.sizeDelta = Vector2.one * 20f;

                _contentHeightTweener = Instantiate(AppManagers.UiManager.Instance.UiContainer.TableViewPrefab, RectTr).gameObject.AddComponent<TweenHeightElement>();

                _tableViewOuterCanvas = _contentHeightTweener.gameObject.EnsureComponent<Canvas>();
                // A separate sorting-override canvas with order 2 lets the list draw over
                // neighbouring UI, and its own GraphicRaycaster lets that canvas receive clicks.
                _tableViewOuterCanvas.overrideSorting = true;
                _tableViewOuterCanvas.sortingOrder = 2;
                _contentHeightTweener.gameObject.AddComponent<GraphicRaycaster>();

                // The top-center pivot with anchors on the field's bottom edge makes the list hang
                // downward; SetOpen may flip this each time the list opens.
                DropdownContent.pivot = new Vector2(0.5f, 1f);
                DropdownContent.anchorMin = Vector2.zero;
                DropdownContent.anchorMax = Vector2.right;
                DropdownContent.localPosition = Vector3.down * 2f;

                _tableView = DropdownContent.GetChild(0).GetComponent<TableView>();
                _scrollRect = _tableView.GetComponent<ScrollRect>();
                _scrollRect.RectTr().ResetOffset();
                _scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
                _scrollRect.content.GetComponent<VerticalLayoutGroup>().spacing = 0f;

                _contentBg = DropdownContent.EnsureComponent<Image>();
                _contentBg.type = Image.Type.Sliced;
                _contentBg.raycastTarget = false;
                _contentBg.sprite = LocalApplicationSettings.UiElements.InputElementFill;
            }
            _dropdownButton.onClick.AddListener(ToggleOpen);

            _inputField.Select();
            // The placeholder shows the chosen option, so it starts empty.
            _placeholderText.text = string.Empty;
            _dropdownArrow.raycastTarget = true;
            var trigger = _dropdownArrow.gameObject.EnsureComponent<EventTrigger>();
            trigger.SetTriggerEvent(EventTriggerType.PointerClick, () => SetOpen(!_isOpen));

            _dataSource = new SearchableListDataSource(this, _filteredOptions);
            _tableView.dataSource = _dataSource;

            _inputField.onValueChanged.AddListener(value =>
            {
                SetOpen(true);
                FilterList(value);
            });
            _filteredOptions.OnValueChanged += () => _tableView.RequestDataReload();

            // The dropdown starts closed, with no tween.
            SetOpen(false, false);

            SetTheme(ApplicationSettings.Theme.UiStyle, DropdownStyle.Regular);
        }

        public void SetTheme(IUiStyle style, DropdownStyle dropdownStyle = DropdownStyle.Regular)
        {
            InitComponents();

            var image = _dropdownButton.targetGraphic as Image;
            image.enabled = false;
            image.sprite = style.UiElements.InputElementFill;
            image.enabled = true;

            _inputField.StyleInputField(style);
            _inputField.transition = Selectable.Transition.None;

            _scrollRect.StyleScrollRect(style);

            image.EnsureComponent<BorderFillSelectableStyler>()
                .Style(_dropdownButton, image, style, dropdownStyle, _dropdownArrow);

            _dropdownArrow.color = style.IconColor;

            _contentBg.color = style.UiDark;
        }

        public void SetOptions(IEnumerable<string> options, int defaultValue = 0)
        {
            // A null list only triggers initialization; the current options and value are left as
            // they are.
            if (options == null) // for some reason nulls happen here
            {
                InitComponents();
                return;
            }

            // An array argument is stored as is, and any other sequence is copied into a new
            // array.
            var arr = options as string[] ?? options.ToArray();

            ResetOptions();

            _filteredOptions.ReplaceAllWith(arr);

            Options = arr;
            _optionIndex.Clear();

            if (!_isInitialized) InitComponents();

            ResetFilter();

            SetOpen(false, false);
            // A negative default falls back to 0, and an empty list selects nothing. A default
            // past the end finds no key in _optionIndex, so SetValue ignores it.
            if (arr.Any()) SetValue(Mathf.Max(0, defaultValue));

            // For example, 5 options give 5 × 24 = 120 as the expanded height.
            _contentHeightTweener.ExpandedHeight = arr.Length * ElementHeight;
        }

        private bool _applyingOption = false;
        private void FilterList(string search)
        {
            // SetValue clears the input text while this flag is set, so text changes made during a
            // selection do not refilter.
            if (_applyingOption) return;

            if (search.IsNullOrWhitespace()) ResetFilter();
            else
            {
                _optionIndex.Clear();
                _filterCache.Clear();
                for (var i = 0; i < Options.Length; i++)
                {
                    var option = Options[i];
                    if (option == null) continue;

                    // The match is a case-insensitive substring test. For example, with Options
                    // ["Red", "Green", "Blue"] and a search of "bl", only "Blue" remains, so row 0
                    // maps to original index 2.
                    if (option.ToLower().Contains(search.ToLower()))
                    {
                        _filterCache.Add(option);
                        _optionIndex.Add(_filterCache.Count - 1, i);
                    }
                }
                _filteredOptions.ReplaceAllWith(_filterCache);
                _filterCache.Clear();
            }

            _tableView.RequestDataReload();
        }

        /// <summary>
        /// Shows every option again, rebuilds the identity row mapping and empties the search text.
        /// </summary>
        public void ResetFilter()
        {
            _optionIndex.Clear();
            _filteredOptions.ReplaceAllWith(Options);

            for (var i = 0; i < Options.Length; i++) _optionIndex.Add(i, i);

            _inputField.text = string.Empty;
        }

        public void ResetOptions()
        {
            // Before initialization this does nothing.
            if (!_isInitialized) return;

            Options = _emptyOptions;
            Value = -1;
            ResetFilter();
        }

        public void ClearEvents()
        {
            OnValueChanged = null;
        }

        public void TrySetValue(string value, bool setFirstOnFailure = false)
        {
            // The match uses exact string equality, and the first equal entry wins.
            var index = GetIndex(Options, value);
            if (index >= 0) SetValue(index);
            else if (setFirstOnFailure) SetValue(0);
        }

        public static int GetIndex(string[] array, string value)
        {
            for (var i = 0; i < array.Length; i++)
            {
                if (array[i] == value) return i;
            }
            return -1;
        }

        /// <summary>
        /// valueIndex is a row of the filtered list, translated to an original index through
        /// _optionIndex. While the filter is reset, the row and the original index are the same.
        /// Negative indices, an uninitialized control, empty options, unmapped rows and reentrant
        /// calls are all ignored.
        /// </summary>
        public void SetValue(int valueIndex)
        {
            if (!_isInitialized || valueIndex < 0) return;
            if (!HasOptions || !_optionIndex.ContainsKey(valueIndex)) return;
            if (_applyingOption) return;

            _applyingOption = true;

            _inputField.text = "";
            // The input text is cleared, and the chosen option is shown through the placeholder
            // instead.
            _placeholderText.text = Options[_optionIndex[valueIndex]];

            var fromValue = Value;
            var toValue = _optionIndex[valueIndex];
            Value = toValue;
            // OnValueChanged fires only when the original index actually changes.
            if (!toValue.Equals(fromValue)) OnValueChanged?.Invoke(Value);

            SetOpen(false);
            ResetFilter();

            _applyingOption = false;
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!_isInitialized) return;

            const KeyCode down = KeyCode.Return;
            const KeyCode kpDown = KeyCode.KeypadEnter;
            if (UnityEngine.Input.GetKeyUp(down) || UnityEngine.Input.GetKeyUp(kpDown))
            {
                // Pressing Enter in the search field picks the first row of the current filtered
                // list.
                if (EventSystem.current.currentSelectedGameObject == _inputField.gameObject &&
                    _optionIndex.HasAny()) SetValue(0);
            }
        }

        bool _isOpen;
        private void ToggleOpen() => SetOpen(!_isOpen);

        private void SetOpen(bool open, bool tween = true)
        {
            _isOpen = open;
            // The input field is active only while the list is open.
            _inputField.gameObject.SetActive(open);

            if (open) EventSystem.current.SetSelectedGameObject(_inputField.gameObject);

            _contentHeightTweener.SetExpanded(open, tween);

            _dropdownArrow.rectTransform.TweenRotateArrowIcon(open ,tween);
            // The placeholder dims to 75% of the main font color while the list is open.
            _placeholderText.DOColor(
                ApplicationSettings.Theme.UiStyle.UiMainFontColor * (open ? 0.75f : 1f), 0.2f);

            if (open)
            {
                _inputField.Select();

                // Clicking anywhere outside both the list and the button closes the list.
                InputHandler.Instance.SetClickOutside(() => SetOpen(false), DropdownContent, _dropdownButton.RectTr());

                var height = _contentHeightTweener.GetExpandedHeight();
                var rectBounds = RectTr.GetRectBounds();
                // If the space below the field, taken from the Bottom of GetRectBounds, is smaller
                // than the expanded height, the list is drawn above the field: the pivot moves to
                // the list's bottom and the anchors move to the field's top edge. For example, a
                // bottom of 100 with 10 options needing 240 draws the list upward.
                DrawReversed = rectBounds.Bottom < height;
                DropdownContent.pivot = new Vector2(0.5f, DrawReversed ? 0 : 1);
                DropdownContent.anchorMin = new Vector2(0, DrawReversed ? 1 : 0);
                DropdownContent.anchorMax = new Vector2(1, DrawReversed ? 1 : 0);
                DropdownContent.anchoredPosition = Vector2.zero;
                DropdownContent.ResetOffset();
            }
        }

        /// <summary>
        /// Selecting the dropdown itself moves focus to the search field and opens the list.
        /// </summary>
        public override void OnSelect(BaseEventData eventData)
        {
            _inputField.Select();
            SetOpen(true);
        }

        [UsedImplicitly]
        private void OnDestroy() => _onDestroying?.Invoke();
    }

    internal class SearchableListDataSource : ITableViewDataSource
    {
        public WatchableList<string> Elements;
        private readonly SearchableDropdown _dropdown;
        private SearchableDropdownItem _cellPrefab => AppManagers.UiManager.Instance.UiContainer.SearchableDropdownItemPrefab;

        public SearchableListDataSource(SearchableDropdown dropdown, WatchableList<string> elements)
        {
            _dropdown = dropdown;
            Elements = elements;
        }

        /// <summary>
        /// One table row for each filtered option.
        /// </summary>
        public int GetNumberOfRowsForTableView(TableView tableView) => Elements.Count();

        public float GetHeightForRowInTableView(TableView tableView, int row) => SearchableDropdown.ElementHeight;

        public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
        {
            // Cells are reused by their reuse identifier; a new one is created only when none is
            // free.
            var cell = tableView.GetReusableCell(_cellPrefab.reuseIdentifier) as SearchableDropdownItem;
            if (!cell)
            {
                cell = UnityEngine.Object.Instantiate(_cellPrefab);
                cell.name = "Item";

                // The click handler is set only when a cell is created, and reused cells keep it.
                // The row passed on a click is a filtered row, which SetValue maps back to the
                // original index.
                cell.OnClicked = _dropdown.SetValue;
            }

            var value = Elements.ElementAt(row);
            cell.Init(value, row);

            return cell;
        }
    }
}
