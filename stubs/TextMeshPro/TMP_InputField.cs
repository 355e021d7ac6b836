// Plain stand-in for TextMeshPro (TMPro): TMP_InputField holds the text; onValueChanged fires when it
// really changes, onEndEdit when the field loses the selection after being selected.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            IntegerNumber,
            DecimalNumber,
            Password,
            Custom
        }

        public enum LineType
        {
            SingleLine
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";
        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        private bool _editing;

        public OnValidateInput onValidateInput { get; set; }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public ContentType contentType { get; set; }

        public LineType lineType { get; set; }

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
        }

        public int caretPosition { get; set; }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            caretPosition = Math.Min(caretPosition, m_Text.Length);
            // Only the text component is updated here, while TMP_InputField also shows the
            // placeholder when the text is empty and hides it otherwise.
            if (m_TextComponent != null)
            {
                m_TextComponent.text = value;
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Text);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (IsInteractable())
            {
                _editing = true;
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            // onEndEdit fires only here, when the field loses the selection, while TMP_InputField
            // also fires it when editing ends through its submit or cancel keys, which this stub
            // never reads.
            if (_editing)
            {
                _editing = false;
                onEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
        }
    }
}
