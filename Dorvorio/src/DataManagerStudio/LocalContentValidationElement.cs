/*
 * One row for a locally imported file. Init records whether the import succeeded, the file path
 * and the content model, then colours the status green or red and shows the file name. Upload
 * creates the content entry under the model's id and type first, and uploads the file from the
 * path only in that request's callback. A failed import only writes to the log. Requests go
 * through SessionManager's web client, while log output goes to DataManagerStudio.
 */
using System.IO;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;
using TMPro;
using BestHTTP;
using UnityEngine.UI;

namespace Dorvorio.DataManagerStudio
{
    public class LocalContentValidationElement : MonoBehaviour
    {
        public Image StatusImage;
        public TMP_Text FileNameText;
        public Button UploadButton;
        public Button RemoveButton;

        private bool _success;
        private string _path;
        private IContentModel _contentModel;

        public void Init(bool success, string path, IContentModel contentModel)
        {
            _success = success;
            this._path = path;
            
            StatusImage.color = success ? Color.green : Color.red;
            FileNameText.text = Path.GetFileName(path);
            this._contentModel = contentModel;
        }

        public void Upload()
        {
            if (_success)
            {
                // Creation must come before the upload, so the file is sent from OnCreateComplete.
                SessionManager.Instance.WebClient.CreateContent(_contentModel.ContentId, _contentModel.ContentType, OnCreateComplete);
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog("Can't upload file with import error.");
            }
        }
        
        private void OnCreateComplete(HTTPRequest req, HTTPResponse res)
        {
            // Runs whatever the create response was, and uploads the file read from the stored
            // path to the model's id.
            SessionManager.Instance.WebClient.Upload(_contentModel.ContentId, _path, DataManagerStudio.Instance.GenericLogResultCallback);
        }

        private void RemoveFromList()
        {
            
        }
    }
}
