// Plain stand-in for TextMeshPro (TMPro): TMP_Dropdown holds its options and the chosen index;
// onValueChanged fires when the index really changes. With a placeholder, -1 stands for no option chosen.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private int m_Value;
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private Graphic m_Placeholder;

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            input = Math.Clamp(input, m_Placeholder != null ? -1 : 0, Math.Max(m_Placeholder != null ? -1 : 0, m_Options.Count - 1));
            if (m_Value == input)
            {
                return;
            }
            m_Value = input;
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            // Only the caption text is updated here, while TMP_Dropdown also shows or hides the
            // placeholder and sets the caption image.
            if (m_CaptionText != null)
            {
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
