using System;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A menu row with a toggle. The current value is read from its owner each time the row is
    /// shown, so the row holds no state of its own.
    /// </summary>
    public class LabeledToggleAction : IMenuRow
    {
        private readonly Action<bool> _setValue;
        private readonly Func<bool> _getValue;

        public MenuRowType RowType => MenuRowType.ToggleAction;
        public string Label { get; }
        public Sprite Icon => null;

        public LabeledToggleAction(string label, Action<bool> setValue, Func<bool> getValue)
        {
            Label = label;
            _setValue = setValue;
            _getValue = getValue;
        }

        public void SetValue(bool value) => _setValue?.Invoke(value);

        public bool GetCurrentValue() => _getValue != null && _getValue();
    }
}
