using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Buttons of which one is selected; Value is the index of the selected one. Without Init the
    /// group uses the buttons set on it in the scene, or else its child buttons.
    /// </summary>
    public class RadioButtonGroup : MonoBehaviour
    {
        [SerializeField] private Button[] _buttons;

        private int _value;
        private bool _inited;
        private IUiStyle _style;
        private readonly List<(Button button, UnityAction listener)> _listeners = new List<(Button, UnityAction)>();

        /// <summary>
        /// Runs when Value changes, from a click or from code.
        /// </summary>
        public Action<int> OnValueChanged;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        public int Value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                RefreshSelected();
                OnValueChanged?.Invoke(value);
            }
        }

        public void InspectorInit()
        {
            Init(_buttons != null && _buttons.Length > 0
                ? _buttons
                : transform.Cast<Transform>().Select(t => t.GetComponent<Button>()).Where(b => b).ToArray());
        }

        /// <summary>
        /// Can be called again with other buttons; the listeners added to the earlier ones are
        /// removed.
        /// </summary>
        public void Init(Button[] buttons)
        {
            foreach (var (button, listener) in _listeners)
                if (button) button.onClick.RemoveListener(listener);
            _listeners.Clear();

            _inited = true;
            _buttons = buttons;
            for (var i = 0; i < _buttons.Length; i++)
            {
                var index = i;
                UnityAction listener = () => Value = index;
                _buttons[i].onClick.AddListener(listener);
                _listeners.Add((_buttons[i], listener));
            }

            RefreshSelected();
        }

        private void Start()
        {
            if (!_inited) InspectorInit();
        }

        public void SetTheme(IUiStyle style)
        {
            _style = style;
            RefreshSelected();
        }

        private void RefreshSelected()
        {
            if (_style == null || _buttons == null) return;
            for (var i = 0; i < _buttons.Length; i++)
                _buttons[i].StyleButton(_style, i == _value ? SelectableStyle.Selected : SelectableStyle.Standard);
        }
    }
}
