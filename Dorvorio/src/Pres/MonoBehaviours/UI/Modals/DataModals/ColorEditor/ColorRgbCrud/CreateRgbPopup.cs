/*
 * Edits one entry of the colour library through three fields and a colour picker, and hands the
 * result to the colour data modal services. InitializeComponents prepares the fields for a new or
 * an existing colour. It calls InitBase first, so listeners are attached only once however often
 * the popup is reopened. The save button stays disabled until both section and name hold visible
 * text, and the popup hides itself after saving or deleting.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorRgbCrud
{
    /// <summary>
    /// Creates a library colour (section, name, colour) or, opened for an existing one, updates or
    /// deletes it. Saving needs a section and a name.
    /// </summary>
    public class CreateRgbPopup : PopupPanel
    {
        [SerializeField] private TMP_InputField _sectionInput;
        [SerializeField] private TMP_InputField _nameInput;
        [SerializeField] private ColorPicker _colorPicker;
        [SerializeField] private Button _saveButton;
        [SerializeField] private Button _deleteButton;

        /// <summary>
        /// Id of the colour being edited; it is used only when _isUpdate is set.
        /// </summary>
        private Guid _contentId;
        private bool _isUpdate;
        private bool _baseInited;

        public void InitBase()
        {
            // Prevents the same listeners from being added again each time the popup opens.
            if (_baseInited) return;
            _baseInited = true;

            _sectionInput.onValueChanged.AddListener(_ => RefreshSaveButton());
            _nameInput.onValueChanged.AddListener(_ => RefreshSaveButton());
            _saveButton.onClick.AddListener(Save);
            _deleteButton.onClick.AddListener(Delete);
        }

        /// <summary>
        /// With isUpdate the colour with contentId is loaded for editing; otherwise a new colour is
        /// started in the given section.
        /// </summary>
        public void InitializeComponents(string sectionName, bool isUpdate, Guid contentId)
        {
            InitBase();
            _isUpdate = isUpdate;
            _contentId = contentId;

            var existing = isUpdate ? Singleton<ColorManager>.Instance.GetSectionElementRGBFromId(contentId) : null;
            // An existing colour's section wins over the one passed in, and if both are missing
            // the field is left empty. A new colour starts white.
            _sectionInput.text = existing?.Type ?? sectionName ?? string.Empty;
            _nameInput.text = existing?.Name ?? string.Empty;
            _colorPicker.CurrentColor = existing?.Color.ToUnityColor() ?? Color.white;
            // An existing colour cannot be moved to another section here, and only existing
            // colours can be deleted.
            _sectionInput.interactable = !isUpdate;
            _deleteButton.gameObject.SetActive(isUpdate);
            RefreshSaveButton();
        }

        private void RefreshSaveButton() =>
            _saveButton.interactable = !string.IsNullOrWhiteSpace(_sectionInput.text) && !string.IsNullOrWhiteSpace(_nameInput.text);

        private void Save()
        {
            // Section and name are trimmed. An update keeps the colour's id, while a new colour
            // gets a fresh one.
            var color = new ColorRGB(_isUpdate ? _contentId : Guid.NewGuid(), _sectionInput.text.Trim(), _nameInput.text.Trim(),
                _colorPicker.CurrentColor.ToRgb());
            if (_isUpdate)
                Singleton<ColorDataModalServices>.Instance.EditColorRgb(color);
            else
                Singleton<ColorDataModalServices>.Instance.SaveColorRgb(color);
            Hide();
        }

        private void Delete()
        {
            // The colour is looked up again by id; if it is no longer found, the popup simply
            // closes.
            var existing = Singleton<ColorManager>.Instance.GetSectionElementRGBFromId(_contentId);
            if (existing != null) Singleton<ColorDataModalServices>.Instance.DeleteRgb(existing);
            Hide();
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _sectionInput.StyleInputField(style);
            _nameInput.StyleInputField(style);
            _colorPicker.StyleColorPicker(style);
            _saveButton.StyleButton(style);
            _deleteButton.StyleButton(style, SelectableStyle.Icon);
        }
    }
}
