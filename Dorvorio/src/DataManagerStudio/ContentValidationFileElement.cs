/*
 * Shows one file of a cloud content item by its name and keeps the file's URL alongside it. Init
 * copies both values from the API file model.
 */
using Dorvorio.Models.API.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.DataManagerStudio
{
    public class ContentValidationFileElement : MonoBehaviour
    {
        public TMP_Text FileNameText;
        public Button DownloadButton;
        public Button DeleteButton;

        private string _fileUrl;

        public void Init(Models.API.Content.File file)
        {
            FileNameText.text = file.fileName;
            _fileUrl = file.url;
        }

        private void DownloadFile()
        {

        }
    }
}
