// Plain stand-in for Unity UI's legacy InputField: the text as a value, onValueChanged when it really
// changes, onEndEdit when the field loses the selection after being selected.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        private bool _editing;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                // Only the text is copied; Unity also enables the placeholder while the text is
                // empty and hides it otherwise.
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = value;
                }
                onValueChanged.Invoke(value);
            }
        }

        public Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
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
            if (_editing)
            {
                _editing = false;
                onEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
        }
    }
}
