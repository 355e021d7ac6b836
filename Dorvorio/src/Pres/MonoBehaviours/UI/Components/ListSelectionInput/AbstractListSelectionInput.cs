/*
 * A selectable list base that keeps two collections in step: UiItems maps each item to its UI
 * element, and _selection holds the chosen items. Subclasses call InitLayout or
 * InitLayoutKeepSelection with the item array; each item gets a UI element from GetAndInitUiItem
 * and a click hook that routes to ItemClicked. Clicks, the SetSelected family and SetSelectionType
 * all apply CurrentSelectionType's rules and update both the UI visuals and _selection. InitLayout
 * must have run at least once before IsSelected, ChangeSelected or ItemClicked, because _selection
 * stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
// ReSharper disable PossibleMultipleEnumeration

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    public abstract class AbstractListSelectionInput<TItem, TItemUi> : MonoBehaviour where TItemUi : IListItemSelectable
    {
        /// <summary>
        /// Starts as Multiple; SetSelectionType trims the current selection to fit a new type
        /// before storing it.
        /// </summary>
        public SelectionType CurrentSelectionType { get; private set; } = SelectionType.Multiple;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        /// <summary>
        /// Null until the first InitLayout; its add and remove callbacks forward each change to
        /// OnSelectedChanged with true or false.
        /// </summary>
        private Utils.Collections.WatchableList<TItem> _selection;

        // The list of registered items. Services new items and also enables shortcutting
        // item selection.
        public readonly Dictionary<TItem, TItemUi> UiItems = new Dictionary<TItem, TItemUi>();

        // Read-only
        public IEnumerable<TItem> LayoutItems => UiItems.Keys;
        public IEnumerable<TItemUi> LayoutUiItems => UiItems.Values;

        public int ItemCount => UiItems.Count;
        public bool HasItems => UiItems.Count > 0;

        public bool HasSelection => SelectionCount > 0;
        /// <summary>
        /// Null-safe, so this is 0 before the first InitLayout.
        /// </summary>
        public int SelectionCount => _selection?.Count ?? 0;

        // Return the selected items
        public IEnumerable<TItem> Selection => _selection;

        // Return the selected items. They are sorted using their layout order
        public IEnumerable<TItem> SelectionSorted => GetSelectionSorted();

        /// <summary>
        /// A reused buffer; GetSelectionSorted copies it into a new array so callers never hold the
        /// buffer itself.
        /// </summary>
        private readonly List<TItem> _itemCache = new List<TItem>();

        /// <summary>
        /// Walks UiItems keys in enumeration order and keeps the selected ones, e.g. keys A,B,C
        /// with selection [C,A] gives [A,C]; with nothing selected it returns _selection itself,
        /// which is null before InitLayout.
        /// </summary>
        private IEnumerable<TItem> GetSelectionSorted()
        {
            if (!HasSelection) return _selection;
            _itemCache.Clear();
            foreach (var item in LayoutItems)
            {
                if (_selection.Contains(item)) _itemCache.Add(item);
            }

            return _itemCache.ToArray();
        }

        public bool IsSelected(TItem item) => _selection.Contains(item);

        // Callbacks
        public Action<IEnumerable<TItem>> OnSelectionChanged;
        /// <summary>
        /// OnSelectionChanged receives Selection, which is the live _selection list rather than a
        /// copy, so a handler that stores it will see later changes.
        /// </summary>
        public Action<TItem, bool> OnSelectedChanged;

        // Init

        protected void InitLayout(TItem[] items)
        {
            if (_selection == null)
                _selection = new Utils.Collections.WatchableList<TItem>(
                    i => { OnSelectedChanged?.Invoke(i, true); }, i => { OnSelectedChanged?.Invoke(i, false); });
            else
                _selection.Clear();

            // Unhooks the old UI elements, empties UiItems and raises OnSelectionChanged through
            // ClearSelection before the new items are registered.
            ClearRegisteredItemsAndSelection();

            foreach (var item in items)
            {
                var ui = GetAndInitUiItem(item);
                RegisterItem(item, ui);
            }
        }

        protected void InitLayoutKeepSelection(TItem[] items)
        {
            // The handler is detached so the clear inside InitLayout and the reselect raise
            // nothing, then it fires once at the end; e.g. old selection {A,B} with new items
            // [B,C] leaves {B} and one event.
            var cb = OnSelectionChanged;
            OnSelectionChanged = null;
            // Snapshot taken before InitLayout empties _selection.
            var oldSelection = Selection?.ToArray(SelectionCount);
            InitLayout(items);
            // Intersect drops old items that are no longer in the layout.
            if (oldSelection != null) SetSelected(oldSelection.Intersect(LayoutItems), false);
            OnSelectionChanged = cb;
            OnSelectionChanged?.Invoke(Selection);
        }

        protected abstract TItemUi GetAndInitUiItem(TItem item);

        protected void RegisterItem(TItem item, TItemUi ui)
        {
            if (UiItems.ContainsKey(item))
            {
                Debug.LogError($"Trying to add duplicate items: {item}");
                return;
            }

            // The closure captures this item and UI pair; ClearRegisteredItemsAndSelection nulls
            // OnClicked so a reused UI element is not left calling for an old item.
            ui.OnClicked += () => ItemClicked(ui, item);
            UiItems.Add(item, ui);
            // Re-activates elements that may come back deactivated from a subclass pool.
            ui.RectTr.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only the dictionary entry is removed; the click handler, visuals and any selection entry
        /// are left as they are.
        /// </summary>
        protected void RemoveItem(TItem item, TItemUi ui) { UiItems.Remove(item); }

        public void SelectAll() { SetSelected(LayoutItems, false); }

        public void TrySetSelected(IEnumerable<TItem> selection)
        {
            // The input is materialised once so a lazy sequence is enumerated only a single time.
            var selArr = selection as TItem[] ?? selection?.ToArray();
            // Don't trigger the event if the selection is the same
            if (Selection.EqualsCollection(selArr)) return;
            SetSelected(selArr, false);
        }

        // User interaction
        public void SetSelected(TItem selected) { SetSelected(new[] { selected }, false); }

        // This needs to set all item visuals as well.
        public void SetSelected(IEnumerable<TItem> selection, bool invokeChanged = false)
        {
            // Every visual is reset and the selection emptied first; a null input therefore leaves
            // nothing selected and returns without an event even when invokeChanged is true.
            var selArr = selection as TItem[] ?? selection?.ToArray() ?? Array.Empty<TItem>();
            foreach (var ui in LayoutUiItems) ui.SetSelectedVisuals(false);
            _selection?.Clear();

            if (selection == null) return;

            // Both single types keep at most the first item, e.g. [B,C] becomes [B]; Multiple and
            // None keep the whole input.
            if (CurrentSelectionType == SelectionType.Single)
                selection = selArr.Take(1);
            if (CurrentSelectionType == SelectionType.SingleAndNone)
            {
                var o = selection as TItem[] ?? selArr.ToArray();
                selection = o.HasAny() ? o.Take(1) : Array.Empty<TItem>();
            }

            // AddSelected silently skips null items and items with no registered UI element.
            foreach (var item in selection) AddSelected(item, false);
            if (invokeChanged) OnSelectionChanged?.Invoke(Selection);
        }

        /// <summary>
        /// Does nothing when the item is already in the requested state, so no event fires in that
        /// case.
        /// </summary>
        public void ChangeSelected(TItem item, bool setSelected)
        {
            var wasSelected = _selection.Contains(item);
            if (setSelected && !wasSelected) AddSelected(item);
            if (!setSelected && wasSelected) RemoveSelected(item);
        }

        public void AddSelected(TItem item)
        {
            AddSelected(item, true);
        }

        /// <summary>
        /// Adding changes visuals and _selection together; the private overload lets bulk callers
        /// raise one event at the end instead of one per item.
        /// </summary>
        private void AddSelected(TItem item, bool invokeChanged)
        {
            if (item == null) return;

            if (UiItems.TryGetValue(item, out var ui))
            {
                ui.SetSelectedVisuals(true);
                _selection.Add(item);
                if (invokeChanged) OnSelectionChanged?.Invoke(Selection);
            }
        }

        public void RemoveSelected(TItem item)
        {
            RemoveSelected(item, true);
        }

        /// <summary>
        /// The public overload passes true, so removing an item through it raises
        /// OnSelectionChanged.
        /// </summary>
        private void RemoveSelected(TItem item, bool invokeChanged)
        {
            if (item == null) return;

            if (!UiItems.TryGetValue(item, out var ui))
            {
                Debug.LogError($"Can't find item: {item}");
                return;
            }
            ui.SetSelectedVisuals(false);
            _selection.Remove(item);
            if (invokeChanged) OnSelectionChanged?.Invoke(Selection);
        }

        private void ItemClicked(TItemUi ui, TItem item)
        {
            // Every path ends by raising OnSelectionChanged once.
            switch (CurrentSelectionType)
            {
                // Everything is cleared first, so the shared code below always selects the clicked
                // item; clicking the selected item keeps it selected.
                case SelectionType.Single:
                    foreach (var u in LayoutUiItems) u.SetSelectedVisuals(false);
                    _selection.Clear();
                    goto case SelectionType.None;
                case SelectionType.SingleAndNone:
                    // Another item is cleared only when something else is selected; clicking the
                    // item that is already selected falls through and toggles it off, leaving
                    // nothing selected.
                    var notContains = !_selection.Contains(item);
                    if (HasSelection && notContains)
                    {
                        foreach (var u in LayoutUiItems) u.SetSelectedVisuals(false);
                        _selection.Clear();
                    }

                    goto case SelectionType.None;
                case SelectionType.Multiple:
                case SelectionType.None:
                    // In None mode this is always false, so a click only removes the item and
                    // turns its visual off.
                    var setSelected = CurrentSelectionType != SelectionType.None && !_selection.Contains(item);
                    ui.SetSelectedVisuals(setSelected);
                    if (setSelected)
                        _selection.Add(item);
                    else
                        _selection.Remove(item);

                    OnSelectionChanged?.Invoke(Selection);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SetSelectionType(SelectionType type)
        {
            switch (type)
            {
                // ClearSelection raises OnSelectionChanged, while the trims below use SetSelected
                // without invokeChanged and raise none.
                case SelectionType.None:
                    ClearSelection();
                    break;
                case SelectionType.Single:
                    if (HasSelection)
                    {
                        if (SelectionCount > 1)
                        {
                            // Keeps the first item in Selection order, not in layout order.
                            SetSelected(Selection.First());
                        }
                    }
                    else
                    {
                        // With no items, FirstOrDefault yields default(TItem), which AddSelected
                        // ignores if it is null or not registered.
                        SetSelected(LayoutItems.FirstOrDefault());
                    }

                    break;
                case SelectionType.SingleAndNone:
                    if (HasSelection && SelectionCount > 1)
                    {
                        SetSelected(Selection.First());
                    }

                    break;
                case SelectionType.Multiple:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Stored after the trimming, so SetSelected above still runs under the previous type;
            // this is harmless there because each call passes a single item.
            CurrentSelectionType = type;
        }

        public void ForceInvokeSelectionChanged() { OnSelectionChanged?.Invoke(Selection); }

        public void ClearSelection()
        {
            // Visuals are reset for every registered element, not only the selected ones.
            foreach (var item in UiItems.Values)
            {
                item.SetSelectedVisuals(false);
            }

            _selection?.Clear();
            // Fires even when nothing was selected, and with a null Selection before the first
            // InitLayout.
            OnSelectionChanged?.Invoke(Selection);
        }

        public virtual void ClearEvents()
        {
            // OnSelectedChanged is not cleared here.
            OnSelectionChanged = null;
        }

        protected void ClearRegisteredItemsAndSelection()
        {
            foreach (var pair in UiItems)
            {
                var item = pair.Value;
                // Assigning null drops every handler on the element, including the ItemClicked
                // closure from RegisterItem.
                item.OnClicked = null;
            }

            UiItems.Clear();
            ClearSelection();
        }
    }
}
