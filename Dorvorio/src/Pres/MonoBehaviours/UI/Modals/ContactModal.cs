/*
 * Gathers a subject and message and hands them to the platform's mail client as a mailto link.
 * Init fills the type dropdown, sets the tab order, and routes both the tabber's submit and the
 * Submit button to ValidateForm. Cancel resets every field and closes the modal.
 */
using System;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class ContactModal : ModalBase
    {
        [SerializeField] private TMP_Text _infoText;
        [SerializeField] private Dropdown _typeDropdown;
        [SerializeField] private InputField _subjectInputField;
        [SerializeField] private InputField _messageInputField;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _submitButton;
        [SerializeField] private LabeledElement[] _labeledInput;
        private string[] _typeOptions;
        public override string ModalHeader => "Contact us";
        public override Vector2 ModalSize => new Vector2(600f, 450f);

        public override void Init()
        {
            // Option index 0 is "Feature Request", the value Cancel restores.
            _typeOptions = new [] { "Feature Request", "Bug Report", "Other" };
            _typeDropdown.SetOptions(_typeOptions.ToList());
            var tabber = GetComponent<SelectableTabber>();
            // Tab order follows this array, and the cancel button is left out of it.
            tabber.InitTabbing(new Selectable[] { _typeDropdown, _subjectInputField, _messageInputField, _submitButton });
            tabber.OnSubmit += ValidateForm;
            _submitButton.onClick.AddListener(ValidateForm);
            _cancelButton.onClick.AddListener(Cancel);
        }

        public override void SetTheme(IUiStyle style)
        {
            _infoText.StyleTextCustomSize(10);
            foreach (var element in _labeledInput)
            {
                element.SetTheme(style);
            }

            _submitButton.StyleSelectable(style);
            _cancelButton.StyleSelectable(style);
        }

        /// <summary>
        /// Builds the mailto link from the escaped subject and message and opens it. The chosen
        /// type is not included, and no field is checked first.
        /// </summary>
        private void ValidateForm()
        {
            string email = "support@helpdesk.example";
            string subject = EscapeForMailto(_subjectInputField.text);
            string body = EscapeForMailto(_messageInputField.text);
            PlatformSpecificCodeSwitcher.OpenUrl($"mailto:{email}?subject={subject}&body={body}");
        }

        private void Cancel()
        {
            _typeDropdown.value = 0;
            // Makes the dropdown caption match the value reset above.
            _typeDropdown.RefreshShownValue();
            _subjectInputField.text = "";
            _messageInputField.text = "";
            Close();
        }

        private string EscapeForMailto(string text)
        {
            // EscapeURL turns spaces into '+', which a mailto query keeps as a literal plus, so
            // each one is replaced with %20. A real plus in the text is already %2B and stays
            // intact; for example "a b+c" becomes "a%20b%2Bc".
            return UnityWebRequest.EscapeURL(text).Replace("+", "%20");
        }
    }
}
