/*
 * Keyboard navigation for a group of UI selectables: Tab moves focus forward through a flat queue
 * and Shift+Tab moves it backward, skipping inactive objects and wrapping at the ends, while
 * Return or keypad Enter raises OnSubmit. InitTabbing builds the queue and flattens any nested
 * SelectableTabber through AddToTabQueue, which disables the nested one so that only the outer
 * tabber reacts to keys in Update. Tab finds the index of the current selection, picks a neighbour
 * with GetNext or GetPrevious, selects it, moves the caret of a multiline input field to the end
 * and scrolls the optional ScrollRect to it. Selecting the tabber itself hands focus to the first
 * queue entry.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    public class SelectableTabber : Selectable
    {
        /// <summary>
        /// Raised on Return or keypad Enter whenever the EventSystem has any selected object, even
        /// one that is not in this tabber's queue.
        /// </summary>
        public System.Action OnSubmit;
        
        [Header("Fixes scroll position to make sure selected object is in view (can be null)")]
        [SerializeField] private UnityEngine.UI.ScrollRect _scrollRect;
        [Header("Needs to be initialized with InitTabbingInspectorAssigned()")]
        [SerializeField] private UnityEngine.UI.Selectable[] _selectableQueue;

        /// <summary>
        /// Flattened navigation order, rebuilt from scratch on each InitTabbing call.
        /// </summary>
        private readonly List<UnityEngine.UI.Selectable> _tabbingQueue =
            new List<UnityEngine.UI.Selectable>();

        /// <summary>
        /// Needs at least two entries, because with one there is nowhere to move.
        /// </summary>
        public bool CanTab => _tabbingQueue.HasContent() && _tabbingQueue.Count > 1;
        
        private EventSystem EventSystem => EventSystem.current;
        private bool ShiftPressed => UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift);
        
        [UsedImplicitly] // reserved by Unity
        private void Update()
        {
            // Update only runs while this component is enabled, so a tabber absorbed into an outer
            // queue stops handling keys here.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
            {
                Tab();
            }

            if (UnityEngine.Input.GetKeyDown(KeyCode.Return) || UnityEngine.Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                TrySubmit();
            }
        }

        public bool AnySelected => _tabbingQueue.HasAny(s => EventSystem.current.currentSelectedGameObject == s.gameObject);

        public void InitTabbingInspectorAssigned(UnityEngine.UI.ScrollRect scrollRect = null)
        {
            // Overwrites any inspector-assigned ScrollRect, so calling this without an argument
            // turns off scroll following.
            _scrollRect = scrollRect;
            InitTabbing(_selectableQueue);
        }
        
        public void InitTabbing(params UnityEngine.UI.Selectable[] queue)
        {
            _tabbingQueue.Clear();
            // A nested tabber adds its own entries in its place, recursively, instead of itself;
            // e.g. [A, T(B, C), D] becomes [A, B, C, D].
            foreach (Selectable selectable in queue)
            {
                SelectableTabber tabber = selectable as SelectableTabber;
                if (tabber != null)
                {
                    tabber.AddToTabQueue(_tabbingQueue);
                }
                else
                {
                    _tabbingQueue.Add(selectable);
                }
            }

            // Make multiline fields in the queue ignore tab input
            foreach (Selectable selectable in _tabbingQueue)
            {
                TMP_InputField inputField = selectable as TMP_InputField;
                if (inputField != null && inputField.lineType != TMP_InputField.LineType.SingleLine)
                {
                    // Fields with a content type other than Standard keep their own setup and are
                    // not touched.
                    if (inputField.contentType == TMP_InputField.ContentType.Standard) // Only change if type not overwritten
                    {
                        inputField.contentType = TMP_InputField.ContentType.Custom;
                        inputField.onValidateInput = InputValidation.IgnoreTab;
                    }
                }
            }
        }

        private void Tab()
        {
            if (!CanTab)
            {
                return;
            }

            // Nothing happens when no object is selected or when the selection is outside the
            // queue.
            if (!TryGetCurrentIndex(out int index))
            {
                return;
            }

            Selectable nextSelectable = ShiftPressed ? GetPrevious(index) : GetNext(index);
            if (nextSelectable != null)
            {
                nextSelectable.Select();
            }
            
            // For multiline fields the caret is placed after the last character of the text.
            TMP_InputField inputField = nextSelectable as TMP_InputField;
            if (inputField != null && inputField.lineType != TMP_InputField.LineType.SingleLine)
            {
                inputField.caretPosition = inputField.text.Length;
            }

            if (_scrollRect && nextSelectable)
            {
                _scrollRect.ScrollTo(nextSelectable.RectTr());
            }
        }

        /// <summary>
        /// Walks forward from index + 1, wrapping from the last entry to 0, and returns the first
        /// entry whose GameObject is active in the hierarchy; e.g. with 4 entries, index 2 and
        /// entry 3 inactive, it checks 3 and then 0. Coming back round to index ends the search,
        /// and the current entry is returned.
        /// </summary>
        private Selectable GetNext(int index)
        {
            int nextIndex = index + 1;
            if (nextIndex >= _tabbingQueue.Count)
            {
                nextIndex = 0;
            }

            for (int i = nextIndex; i < _tabbingQueue.Count; i++)
            {
                if (i == index) break; // Prevent infinite loop

                Selectable select = _tabbingQueue[i];
                if (select.gameObject.activeInHierarchy)
                {
                    return select;
                }

                // Setting i to -1 makes the loop increment land on 0, which continues the
                // wrap-around.
                if (i == _tabbingQueue.Count - 1)
                {
                    i = -1;
                }
            }

            return _tabbingQueue[index]; // Fallback for if all others inactive
        }
        
        /// <summary>
        /// Mirror of GetNext: it walks backward from index - 1 and wraps from 0 to the last entry.
        /// </summary>
        private Selectable GetPrevious(int index)
        {
            int nextIndex = index - 1;
            if (nextIndex < 0)
            {
                nextIndex = _tabbingQueue.Count - 1;
            }

            for (int i = nextIndex; i >= 0; i--)
            {
                if (i == index) break; // Prevent infinite loop

                Selectable select = _tabbingQueue[i];
                if (select.gameObject.activeInHierarchy)
                {
                    return select;
                }

                if (i == 0)
                {
                    // Set to Count so that the decrement lands on the last entry.
                    i = _tabbingQueue.Count;
                }
            }

            return _tabbingQueue[index]; // Fallback for if all others inactive
        }

        private void TrySubmit()
        {
            if (EventSystem.current.currentSelectedGameObject)
            {
                OnSubmit?.Invoke();
            }
        }

        /// <summary>
        /// Moves the selection from the tabber itself to the first queue entry; base.OnSelect is
        /// not called.
        /// </summary>
        public override void OnSelect(BaseEventData eventData)
        {
            GameObject toSelect = _tabbingQueue.GetFirst().gameObject;
            if (EventSystem.current.currentSelectedGameObject != toSelect)
            {
                EventSystem.SetSelectedGameObject(toSelect);
            }
        }
        
        /// <summary>
        /// Linear search for the selected GameObject. It reports the first matching position, or
        /// returns false and leaves index at -1.
        /// </summary>
        private bool TryGetCurrentIndex(out int index)
        {
            index = -1;
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (!selected)
            {
                return false;
            }

            for (var i = 0; i < _tabbingQueue.Count; i++)
            {
                if (_tabbingQueue[i].gameObject == selected)
                {
                    index = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends this tabber's entries to an outer queue, expanding nested tabbers recursively,
        /// and disables this tabber so that its Update stops. When its own queue has no content, it
        /// returns before disabling itself and adds nothing.
        /// </summary>
        internal void AddToTabQueue(List<Selectable> queue)
        {
            // Disable sub-tabber (die servant die)
            if (!_selectableQueue.HasContent())
            {
                return;
            }
            enabled = false;

            foreach (UnityEngine.UI.Selectable selectable in _selectableQueue)
            {
                SelectableTabber tabber = selectable as SelectableTabber;
                if (tabber != null)
                {
                    tabber.AddToTabQueue(queue);
                }
                else
                {
                    queue.Add(selectable);
                }
            }
        }
    }
}
