/*
 * Popup that adds an attachment to one section of a map object. InitMapObject stores the target
 * object, the section and the names already in use, clears the link fields and hides them for the
 * image section. The upload button hides the popup and passes ContentManager the extensions
 * allowed for the section together with the existing names. The link button passes the link text
 * and a display name. Both buttons do nothing until InitMapObject has set a map object.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.Utilities;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// Adds an attachment to a map object's section: upload a file, or (for documents and data
    /// files) refer to a link or path under a name.
    /// </summary>
    public class InfoPanelAttachmentPopup : PopupPanel
    {
        private static readonly string[] ImageExtensions = { "png", "jpg", "jpeg" };
        private static readonly string[] DataFileExtensions = { "csv", "las", "dev", "txt" };

        [SerializeField] private Button _uploadFileButton;
        [SerializeField] private RectTransform _linkContainer;
        [SerializeField] private TMP_InputField _linkInput;
        [SerializeField] private TMP_InputField _linkNameInput;
        [SerializeField] private Button _addLinkButton;
        [SerializeField] private TMP_Text[] _text;

        private MapObject _mapObject;
        private FileSection _section;
        private string[] _existingNames;

        protected override void Awake()
        {
            base.Awake();
            _uploadFileButton.onClick.AddListener(UploadFile);
            _addLinkButton.onClick.AddListener(AddLink);
        }

        public void InitMapObject(MapObject mapObject, FileSection section, string[] existingNames)
        {
            _mapObject = mapObject;
            _section = section;
            _existingNames = existingNames;
            _linkInput.text = string.Empty;
            _linkNameInput.text = string.Empty;
            _linkContainer.gameObject.SetActive(section != FileSection.Image);
        }

        private void UploadFile()
        {
            if (_mapObject == null) return;
            Hide();
            // Image allows png, jpg and jpeg; DataFile allows csv, las, dev and txt; every other
            // section gets FileExtensionUtils.SupportedFileExtensions.
            var extensions = _section switch
            {
                FileSection.Image => ImageExtensions,
                FileSection.DataFile => DataFileExtensions,
                _ => FileExtensionUtils.SupportedFileExtensions
            };
            ContentManager.Instance.UploadFile(_mapObject, _section, extensions, _existingNames);
        }

        /// <summary>
        /// A link without a name is listed under the link itself.
        /// </summary>
        private void AddLink()
        {
            // An empty or whitespace-only link is ignored and the popup stays open.
            if (_mapObject == null || _linkInput.text.IsNullOrWhitespace()) return;
            var name = _linkNameInput.text.IsNullOrWhitespace() ? _linkInput.text : _linkNameInput.text;
            ContentManager.Instance.CreateAndUploadDocumentReferenceFromUrlOrPath(_linkInput.text, name, _mapObject, _section);
            Hide();
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _uploadFileButton.StyleButton(style);
            _addLinkButton.StyleButton(style);
            _linkInput.StyleInputField(style);
            _linkNameInput.StyleInputField(style);
            _text.StyleText();
        }
    }
}
