/*
 * Builds one content-type page of the studio UI and connects it to an IContentDataManagerTool. The
 * local buttons load and upload through the tool. The cloud buttons fetch through the tool or
 * delete through the studio. The tool's events clear and refill the cloud list. Local rows are
 * added by callers through AddLocalElement, as the log tools do after a wellbore lookup.
 */
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.DataManagerStudio
{
    public class ContentPagePrefab : MonoBehaviour
    {
        public TMP_Text Header;

        [Header("Local:")]
        public Button LoadRawFiles;
        public Button UploadAllContent;
        [Space]
        public ScrollRect LocalFilesScrollRect;
        public VerticalLayoutGroup LocalFilesList;

        [Header("Cloud:")]
        public Button DeleteAllMetaContent;
        public Button GetAllFromCloudBtn;
        [Space]
        public ScrollRect CloudFilesScrollRect;
        public VerticalLayoutGroup CloudFilesList;

        [Space]
        public LocalContentValidationElement LocalContentElementPrefab;
        public CloudContentValidationElement CloudContentElementPrefab;

        public void Init(string contentType, IContentDataManagerTool tools)
        {
            Header.text = "Find and upload " + contentType + ":";
            // The label is read from a legacy UI Text child, so the button must contain one or
            // GetComponentInChildren returns null and this line throws.
            LoadRawFiles.GetComponentInChildren<Text>().text = "Load Raw " + contentType + " files";

            LoadRawFiles.onClick.AddListener(tools.LoadLocalRawData);
            // Delete goes through the studio rather than the tool and removes every cloud item of
            // this content type, not only the ones listed.
            DeleteAllMetaContent.onClick.AddListener(() => DataManagerStudio.Instance.DeleteAllOfType(contentType));
            UploadAllContent.onClick.AddListener(tools.UploadAll);
            GetAllFromCloudBtn.onClick.AddListener(tools.GetAllFromCloud);

            // Each Init call adds another set of button listeners and event handlers, so a page
            // should be initialized once.
            tools.OnGetDataFromCloud += ClearCloudLists;
            tools.OnContentDownloaded += AddCloudElement;
        }

        public void AddLocalElement(bool success, string path, IContentModel contentModel)
        {
            var instance = Instantiate(LocalContentElementPrefab, LocalFilesList.transform);

            // A false success marks a file that failed to load; the log tools then pass an empty
            // Guid.
            instance.Init(success, path, contentModel);
        }

        public void AddCloudElement(CloudFileEventArgs content)
        {
            var instance = Instantiate(CloudContentElementPrefab, CloudFilesList.transform);

            instance.Init(content.CloudFiles);
        }

        private void ClearCloudLists()
        {
            foreach (Transform element in CloudFilesList.transform)
            {
                // Unity defers Destroy to the end of the frame, so destroying children while
                // iterating the transform does not disturb the loop.
                Destroy(element.gameObject);
            }
        }
    }
}
