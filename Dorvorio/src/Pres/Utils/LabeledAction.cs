/*
 * Pairs a label and an optional icon with a callback for a menu action row.
 */
using System;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A menu row that runs an action when clicked.
    /// </summary>
    public class LabeledAction : IMenuRow
    {
        private readonly Action _action;

        public MenuRowType RowType => MenuRowType.Action;
        public string Label { get; }
        public Sprite Icon { get; }

        /// <summary>
        /// This constructor leaves the icon null.
        /// </summary>
        public LabeledAction(string label, Action action) : this(label, null, action)
        {
        }

        public LabeledAction(string label, Sprite icon, Action action)
        {
            Label = label;
            Icon = icon;
            _action = action;
        }

        /// <summary>
        /// A null action makes the click do nothing.
        /// </summary>
        public void CallAction() => _action?.Invoke();
    }
}
