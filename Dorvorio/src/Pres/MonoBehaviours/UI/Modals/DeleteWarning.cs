using System;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    /// <summary>
    /// Popup warning that can be sent to ask for confirmation when deleting something.
    /// </summary>
    public class DeleteWarning : MonoBehaviour
    {
        [SerializeField] private TMP_Text _label, _optionalText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TMP_Text _confirmButtonLabel;
        [SerializeField] private Button _cancelButton;

        /// <summary>
        /// activeInHierarchy is also false while a parent is inactive, even if this object itself
        /// is active.
        /// </summary>
        public bool IsOpen => gameObject.activeInHierarchy;
        private bool _isInitialized;

        private RectTransform RectTransform => GetComponent<RectTransform>();

        /// <summary>
        /// Wires the cancel button only once. RemoveAllListeners drops runtime listeners but not
        /// ones set in the inspector.
        /// </summary>
        private void Init()
        {
            if (_isInitialized) return;
            
            // Cancel/Close button
            _cancelButton.onClick.RemoveAllListeners();
            _cancelButton.onClick.AddListener(Close);

            _isInitialized = true;
        }

        public void SetTheme(IUiStyle style)
        {
            var img = GetComponent<Image>();
            img.sprite = style.UiElements.FreeWindowFill;
            img.color = style.UiMedium;
            
            _label.StyleText(TextType.Header3);
            _optionalText.StyleText(TextType.Regular);
            
            _cancelButton.StyleButton(style, SelectableStyle.Dark);
            _confirmButton.StyleButton(style);
        }
        
        /// <summary>
        /// Request a confirmation from the user. Opens a popup window close to the parameter ``targetElement``.
        /// The confirm action is executed if the user presses confirm.
        /// </summary>
        /// <param name="targetElement">Pointer to the window for the item that is to be deleted</param>
        /// <param name="confirmAction">Action to execute on confirm</param>
        /// <param name="confirmButtonMessage">Display text for the confirm button (default: "Delete")</param>
        /// <param name="optionalText">Optional display text (hidden if empty)</param>
        public void SetWarning(RectTransform targetElement, Action confirmAction, 
            string confirmButtonMessage = "Delete", string optionalText = "")
        {
            Init();
            // If the popup is already open, this does nothing, and the text, position and confirm
            // action below simply replace the previous ones.
            SetOpen(true);

            _confirmButtonLabel.text = confirmButtonMessage;
            _optionalText.text = optionalText;
            // The optional text is hidden when it is null, empty or whitespace.
            _optionalText.gameObject.SetActive(!optionalText.IsNullOrWhitespace());
            
            // Set position 
            RectTransform.position = targetElement != null 
                ? targetElement.position 
                : InputHandler.MousePosition.ToVector3xy0();
            // Runs after the position is set, so a popup placed near the canvas edge is pulled
            // back inside the main canvas.
            RectTransform.KeepInBounds(AppManagers.UiManager.Instance.Canvases.MainCanvas.RectTr());

            // Confirm button
            _confirmButton.onClick.RemoveAllListeners();
            // The old confirm action is removed first, so only the latest one runs. If
            // confirmAction throws, Close is never reached and the popup stays open.
            _confirmButton.onClick.AddListener(() =>
            {
                confirmAction();
                Close();
            });

            // Close when clicking outside the popup
            InputHandler.Instance.CallNextFrame(() =>
            {
                InputHandler.Instance.SetClickOutside(Close, RectTransform);
            });
        }

        public void Close()
        {
            SetOpen(false);
        }
        
        /// <summary>
        /// Open or close the popup; closing clears the confirm action and releases the click-outside handler.
        /// </summary>
        private void SetOpen(bool open)
        {
            // Returns early when the state is unchanged, so a second Close doesn't release the
            // click-outside handler twice.
            if (open == IsOpen) return;

            gameObject.SetActive(open);
            if (!open)
            {
                _confirmButton.onClick.RemoveAllListeners();
                InputHandler.Instance.DeactivateClickOutside(RectTransform, invokeCallAction: true);
        }
        }
    }
}
