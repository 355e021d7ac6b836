/*
 * Shows the periodic table as a selectable grid with a hover card of element details and a strip
 * of the current selection. Init builds one input per element once, keeps them in a dictionary
 * keyed by element, and wires hover to ShowSpecs. Every selection change reaches
 * RefreshSelectedVisuals, which rebuilds the strip from a pool of labels. ClearEvents resets the
 * selection event to only that refresh, so outside handlers must subscribe after Init. SetInactive
 * greys out elements and drops them from the selection.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    public class PeriodicTableSelectionInput : AbstractListSelectionInput<TraceElement, ElementInput>
    {
        public enum ActiveState
        {
            Active,
            SemiActive,
            Inactive
        }

        public enum TableColorPalette
        {
            Element,
            Category,
            Block
        }

        [SerializeField] private RectTransform _elementsLayout;
        /// <summary>
        /// When the scene supplies exactly one input per slot, these pre-placed inputs are reused;
        /// any other length makes SetLayout replace the array and instantiate inputs from the
        /// prefab instead.
        /// </summary>
        [SerializeField] private ElementInput[] _fixedLayout;
        /// <summary>
        /// The balance entry has its own input and never goes into _fixedLayout.
        /// </summary>
        [SerializeField] private ElementInput _balanceInput;

        [Header("Prefabs"), SerializeField] private ElementInput _elementPrefab;

        [SpaceAttribute]
        [SerializeField]
        private RectTransform _selectedContainer;

        [SerializeField] private TMP_Text _selectedText;
        [SerializeField] private Button _clearSelectionButton;
        [SerializeField] private ColoredLabel _selectedPrefab;

        [Space]
        [SerializeField] private FadeableElement _specsObject;
        [SerializeField] private GameObject _specsColors;
        [SerializeField] private TMP_Text _specsNumber;
        [SerializeField] private TMP_Text _specsName;
        [SerializeField] private TMP_Text _specsDetails;

        [SerializeField] private Image _specsCategoryColor;
        [SerializeField] private TMP_Text _specsCategory;
        [SerializeField] private Image _specsBlockColor;
        [SerializeField] private TMP_Text _specsBlock;
        [SerializeField] private Image _specsCpkColor;
        /// <summary>
        /// Labels for the selection strip; the pool creates them under _selectedContainer and hides
        /// them when they are returned.
        /// </summary>
        public Pool<ColoredLabel> SelectedPool;

        [Header("Stylables"), SerializeField]
        private TMP_Text[] _text;

        public static readonly Vector2 MaximizedSize = new Vector2(541f, 344f);
        public static readonly Vector2 MinimizedSize = new Vector2(405f, 240f);

        /// <summary>
        /// Built once in SetLayout; every later lookup by element, including GetAndInitUiItem and
        /// SetInactive, reads from here. Keys compare by element number.
        /// </summary>
        private readonly Dictionary<TraceElement, ElementInput> _inputElements =
            new Dictionary<TraceElement, ElementInput>();

        /// <summary>
        /// Labels taken from SelectedPool for the current strip, kept so ClearSelectedPool can give
        /// every one back.
        /// </summary>
        private readonly List<ColoredLabel> _activeSelectedElements = new List<ColoredLabel>();

        /// <summary>
        /// Makes Init run only once, so inputs are not built twice and later calls cannot reset the
        /// selection handlers again.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// The strip shows one label per item only in multiple selection mode; other modes show
        /// only the count text.
        /// </summary>
        private bool DisplaySelected => CurrentSelectionType == SelectionType.Multiple;

        public void Init()
        {
            if (_isInited)
                return;

            _isInited = true;

            SetLayout();

            // Removes any handlers added before Init and leaves only the strip refresh.
            ClearEvents();
            _clearSelectionButton.onClick.AddListener(ClearSelection);

            SelectedPool = new Pool<ColoredLabel>(() => Instantiate(_selectedPrefab, _selectedContainer),
                _ =>
                {
                },
                o => o.gameObject.SetActive(false));

            _specsObject.HideImmediate();

            // Themes the inputs that SetLayout just built; calling SetTheme before Init would
            // style an empty dictionary.
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var element in _inputElements.Values)
            {
                element.SetTheme(style);
            }

            ComponentStyling.StyleTextKeepSize(new[]
            {
                _specsNumber, _specsName, _specsName,
                _specsDetails, _specsCategory, _specsBlock
            });

            foreach (var txt in _text)
            {
                txt.StyleText(TextType.Regular);
            }

            // Includes inactive children so pooled labels that are hidden now are also styled
            // before they are reused.
            foreach (var molecule in _selectedContainer.GetComponentsInChildren<ColoredLabel>(true))
            {
                molecule.SetTheme(style);
            }

            _clearSelectionButton.StyleSelectable(style, DropdownStyle.Regular);
            _selectedText.StyleText(TextType.Regular);
        }

        private void SetLayout()
        {
            var n = 118;
            // Slots are indexed by Number - 1, so element numbers 1 to 118 map to slots 0 to 117.
            var hasLayout = _fixedLayout.Length == n;
            if (!hasLayout)
                _fixedLayout = new ElementInput[n];

            foreach (var element in PeriodicTable.All())
            {
                // The balance entry is skipped here and added after the loop, so it sits in the
                // dictionary and last among its siblings but takes no slot.
                if (element.Equals(PeriodicTable.Balance))
                    continue;

                var input = GetInput(element);
                AddInput(element, input);
                _fixedLayout[element.Number - 1] = input;
            }

            AddInput(PeriodicTable.Balance, _balanceInput);
            InitLayout(PeriodicTable.All());

            ElementInput GetInput(TraceElement element)
            {
                // Reused inputs come from the element's slot; otherwise a new one is created under
                // _elementsLayout in loop order.
                return hasLayout
                    ? _fixedLayout[element.Number - 1]
                    : Instantiate(_elementPrefab, _elementsLayout);
            }

            void AddInput(TraceElement element, ElementInput input)
            {
                // The second argument is true only for inputs created from the prefab.
                input.Init(element, !hasLayout);
                // Moving each input to the end in turn makes sibling order follow the order of
                // PeriodicTable.All.
                input.transform.SetAsLastSibling();
                // Dictionary.Add throws if the same element comes up twice.
                _inputElements.Add(element, input);
                input.OnHoverEnter += () => ShowSpecs(element);
                input.OnHoverExit += () => ShowSpecs(null);
            }
        }

        /// <summary>
        /// Returns the input SetLayout already built for the item instead of creating a new one.
        /// </summary>
        protected override ElementInput GetAndInitUiItem(TraceElement item)
        {
            return _inputElements[item];
        }

        public void SetInactiveFromXrf()
        {
            // Every element not listed as available in the XRF log becomes inactive.
            SetInactive(PeriodicTable.All().Except(CuttingsXrfLog.AvailableElements).ToArray());
        }

        public void SetInactive(TraceElement[] inactive)
        {
            // All inputs are made interactive first, so only the elements in this call stay
            // disabled.
            foreach (var element in _inputElements.Values)
            {
                element.SetInteractive(true);
            }

            foreach (var element in inactive)
            {
                _inputElements[element].SetInteractive(false);
            }

            // Drops inactive elements from the current selection so nothing disabled stays
            // selected.
            SetSelected(Selection.Except(inactive), false);
        }

        private void ShowSpecs(TraceElement traceElement)
        {
            // A null element, sent on hover exit, hides the card and stops here.
            var hasValue = traceElement != null;
            _specsObject.SetVisible(hasValue);

            if (!hasValue)
                return;

            // For the balance entry only the name and the card stay visible; every other field is
            // hidden.
            var isBalance = traceElement.Equals(PeriodicTable.Balance);
            _specsNumber.gameObject.SetActive(!isBalance);
            _specsDetails.gameObject.SetActive(!isBalance);
            _specsCategory.gameObject.SetActive(!isBalance);
            _specsCategoryColor.gameObject.SetActive(!isBalance);
            _specsBlock.gameObject.SetActive(!isBalance);
            _specsBlockColor.gameObject.SetActive(!isBalance);
            _specsCpkColor.gameObject.SetActive(!isBalance);

            _specsNumber.text = traceElement.Number.ToString();
            _specsName.text = traceElement.Symbol;
            // The name is appended only when it differs from the symbol, giving "Symbol: Name".
            if (traceElement.Symbol != traceElement.Name)
                _specsName.text += $": {traceElement.Name}";

            // A group of 0 or less shows as "none"; group 0 and period 1 give "Group: none,
            // Period: 1".
            var group = traceElement.Group > 0 ? traceElement.Group.ToString() : "none";
            _specsDetails.text = $"Group: {group}, Period: {traceElement.Period}";

            _specsCategory.text = PeriodicTable.GetCategoryName(traceElement.Category);
            _specsCategoryColor.color = PeriodicTable.GetCategoryColor(traceElement.Category);

            _specsBlock.text = traceElement.Block.ToString();
            _specsBlockColor.color = PeriodicTable.GetBlockColor(traceElement.Block);

            _specsCpkColor.color = traceElement.Color;
        }

        public void SetColors(TableColorPalette palette)
        {
            foreach (var element in _inputElements.Values)
            {
                element.SetColor(palette);
            }
        }

        public void RefreshSelectedVisuals()
        {
            // Takes a label from the pool, attaches it to the strip, and removes that element when
            // it is closed. The clear button is moved to the end after each label, so it always
            // comes after them.
            void AddSelectedPreview(TraceElement element)
            {
                var viz = SelectedPool.Get();
                viz.transform.SetParent(_selectedContainer);
                viz.transform.SetAsLastSibling();
                viz.Height = 20;

                _activeSelectedElements.Add(viz);

                viz.Init(element, true);
                viz.OnRemove += () => RemoveSelected(element);
                viz.gameObject.SetActive(true);
                _clearSelectionButton.transform.SetAsLastSibling();
            }

            // Returns all current labels before rebuilding, so the strip never keeps labels from
            // an earlier selection.
            ClearSelectedPool();

            var anySelected = CurrentSelectionType != SelectionType.None;
            _selectedContainer.gameObject.SetActive(anySelected);

            if (anySelected)
            {
                // More than 13 items show count text instead of labels: 14 selected gives "14
                // selected". At 13 or fewer in multiple mode each item gets a label. In other
                // modes only the text is written, and it stays hidden at 13 or fewer.
                var showsAmount = SelectionCount > 13;
                _selectedText.gameObject.SetActive(showsAmount);
                if (!showsAmount && DisplaySelected)
                    foreach (var selectedItem in Selection)
                        AddSelectedPreview(selectedItem);
                else
                    _selectedText.text = $"{SelectionCount} selected";
            }

            _clearSelectionButton.gameObject.SetActive(HasSelection);

            // Forces an immediate layout pass so the strip's size fits the new labels within this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_selectedContainer);
        }

        public void OnSetEnlarged(bool large)
        {
            // The large view also shows the colour part of the spec card.
            _specsColors.SetActive(large);
            foreach (var element in _inputElements.Values)
                element.SetLargeVisuals(large);
        }

        private void ClearSelectedPool()
        {
            foreach (var selected in _activeSelectedElements)
            {
                SelectedPool.Return(selected);
            }

            _activeSelectedElements.Clear();
        }

        private void ClearInactive()
        {
            foreach (var element in _inputElements.Values)
            {
                element.SetInteractive(true);
            }
        }

        public override void ClearEvents()
        {
            // Assigning null drops every subscriber, outside ones included, before the refresh
            // handler is added back.
            OnSelectionChanged = null;
            OnSelectionChanged += _ => RefreshSelectedVisuals();
        }

        public void Clear()
        {
            // Init makes sure the inputs exist before the selection is cleared. Outside handlers
            // are removed only after the clear.
            Init();
            ClearSelection();
            ClearEvents();
        }

        /// <summary>
        /// Alias for Clear
        /// </summary>
        public void Reset() => Clear();
    }
}
