/*
 * Shows one cloud content item as a row with its id and one child element per attached file,
 * growing the row's height to fit. Init is meant to be called once after instantiation; it resets
 * the height to 20 and adds 20 per file, so an item with three files ends at 80.
 */
using Dorvorio.Models.API.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.DataManagerStudio
{
    public class CloudContentValidationElement : MonoBehaviour
    {
        public RectTransform Rect;
        public TMP_Text GuidText;
        public Button DownloadButton;
        public Button DeleteButton;

        public VerticalLayoutGroup FileList;
        public ContentValidationFileElement FilePrefab;

        /// <summary>
        /// Holds the height last applied, because AddFile grows from this value rather than reading
        /// it back from the RectTransform.
        /// </summary>
        private int _currentHeight;
        private readonly int _startingHeight = 20;

        public void Init(Result contentModel)
        {
            SetHeight(_startingHeight);
            GuidText.text = contentModel.id;

            foreach (var file in contentModel.files)
            {
                AddFile(file);
            }
        }

        private void AddFile(Models.API.Content.File file)
        {
            SetHeight(_currentHeight+20);
            // Each file element is parented under FileList so the layout group stacks it.
            var fileInstance = Instantiate(FilePrefab, FileList.transform);

            fileInstance.Init(file);
        }

        private void SetHeight(int newHeight)
        {
            _currentHeight = newHeight;
            // Only the height changes; the existing width in sizeDelta is kept.
            Rect.sizeDelta = new Vector2(Rect.sizeDelta.x, newHeight);
        }
    }
}
