using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// A collapsible section of the attachments: a header with the title, the number of files and
    /// an add button, over the content that lists them. Loading and uploading show on the header.
    /// </summary>
    public class AttachmentSectionDrawer : MonoBehaviour
    {
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text _countText;
        [SerializeField] private Button _expandButton;
        [SerializeField] private RectTransform _expandIcon;
        [SerializeField] private Button _addFileButton;
        [SerializeField] private RectTransform _content;
        [SerializeField] private GameObject _loadingIndicator;
        [SerializeField] private GameObject _uploadingIndicator;

        private int _fileCount;

        public RectTransform Content => _content;
        public Button AddFileButton => _addFileButton;

        public int FileCount
        {
            get => _fileCount;
            set
            {
                _fileCount = value;
                _countText.text = $"({value})";
            }
        }

        public void InitBase()
        {
            _expandButton.onClick.AddListener(() => SetExpanded(!_content.gameObject.activeSelf));
            SetExpanded(true);
            SetIsLoading(false);
            SetIsUploading(false);
        }

        public void SetExpanded(bool expanded)
        {
            _content.gameObject.SetActive(expanded);
            _expandIcon.RotateArrowIcon(expanded);
        }

        public void SetIsLoading(bool isLoading) => _loadingIndicator.SetActive(isLoading);

        /// <summary>
        /// The add button is off while an upload runs, so one upload at a time is started.
        /// </summary>
        public void SetIsUploading(bool isUploading)
        {
            _uploadingIndicator.SetActive(isUploading);
            _addFileButton.interactable = !isUploading;
        }

        public void SetTheme(IUiStyle style)
        {
            _title.StyleText(TextType.Menu);
            _countText.StyleText();
            _countText.SetAlpha(0.6f);
            _expandIcon.GetComponent<Image>()?.StyleIcon(style);
            _addFileButton.SetSelectableColors(SelectableStyle.Icon);
        }
    }
}
