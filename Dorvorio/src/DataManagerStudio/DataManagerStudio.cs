/*
 * Acts as the studio's singleton manager. It creates the API client, a coordinate converter and
 * one tool per content type, then finds the scene canvas and initializes it. Tools and pages call
 * back into it for file pickers, cloud queries, logging and the loading bar. It deletes all
 * content of a type by listing the items and issuing one delete per item. WriteToLog and
 * UpdateLoadingSlider go straight to Canvas, so they need Init to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.IO.API;
using Dorvorio.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Startup;
using Dorvorio.Models.API.Filter;
using Dorvorio.Shared.Models.API.Content;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.DataManagerStudio
{
    public class DataManagerStudio : AbstractManager
    {
        /// <summary>
        /// Created in Init only when not already assigned; a client assigned beforehand is kept and
        /// its login event is not subscribed here.
        /// </summary>
        public IDorvorioApiClient WebClient;

        public DataManagerStudioCanvas Canvas;

        public ICoordinateConverter GeoCon;

        public DataSourceDataManagerStudioTools DataSourceTools;
        public ProspectDataManagerTools ProspectTools;
        public WellpathDataManagerStudioTools WellpathTools;
        public CpiLogDataManagerStudioTools CpiLogTools;
        public CuttingsDataManagerStudioTools CuttingsTools;
        public NpdPublishedPlaysDataManagerStudioTools PublishedPlaysTools;

        #region Singleton
        private static DataManagerStudio _instance;

        /// <summary>
        /// Resolved through the base class's GetInstance, which receives the static field by
        /// reference.
        /// </summary>
        public static DataManagerStudio Instance => GetInstance(ref _instance);
        #endregion

        /// <summary>
        /// Reset to a new list on each successful login.
        /// </summary>
        private List<ContentFile> _contentFileReferences;

        protected override void Init()
        {
            if (WebClient == null)
            {
                // The scene's Development flag picks the dev or prod base URL; with no
                // DataManagerStudioSceneInit in the scene, FindObjectOfType returns null and this
                // line throws.
                var baseUrl = UnityEngine.Object.FindObjectOfType<DataManagerStudioSceneInit>().Development ? DorvorioConstants.DevBaseUrl : DorvorioConstants.ProdBaseUrl;
                WebClient = new DorvorioApiClient(baseUrl);
                WebClient.OnLoginSuccess += OnLoginSuccess;
            }

            GeoCon = new CoordinateSharpGeographicConversions();

            // Each Init creates fresh tools, replacing any earlier instances.
            DataSourceTools = new DataSourceDataManagerStudioTools();
            ProspectTools = new ProspectDataManagerTools();
            WellpathTools = new WellpathDataManagerStudioTools();
            CpiLogTools = new CpiLogDataManagerStudioTools();
            CuttingsTools = new CuttingsDataManagerStudioTools();
            PublishedPlaysTools = new NpdPublishedPlaysDataManagerStudioTools();

            // The canvas must exist in the scene; it is looked up and initialized after all tools
            // exist.
            Canvas = UnityEngine.Object.FindObjectOfType<DataManagerStudioCanvas>();
            Canvas.Init();
        }

        private void OnLoginSuccess()
        {
            _contentFileReferences = new List<ContentFile>();

            // Searches for document-reference items whose ReferenceContentType is NpdWellbore.
            var filter = new SearchFilterDto(new[]
            {
                new QueryParameterDto("", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameterDto("and", "ReferenceContentType", "=",
                    "NpdWellbore")
            });

            WebClient.Search(filter, OnGetDataComplete);
        }

        private void OnGetDataComplete(HTTPRequest request, HTTPResponse response)
        {
            if (response.IsSuccess)
            {
                var requestRes = JsonConvert.DeserializeObject<GetDocumentReferenceModel>(response.DataAsText);

                foreach (var data in requestRes.result)
                {
                }
            }
            else
            {
                // On failure, logs the response body and status code.
                WriteToLog(string.Format("Could not get file from Blob: {0}. Code: {1}.", response.DataAsText, response.StatusCode));
            }
        }

        protected void ParseAndAddToList(HTTPRequest request,HTTPResponse response)
        {
            if (response.IsSuccess)
            {
                return;
            }
        }

        public void SelectSingleFile(string[] fileExtensions, Action<bool, string> onSubmit)
        {
            // Forwards to UploadManager; the callback receives a cancel flag and the chosen path.
            UploadManager.Instance.OpenSingleFileInFileBrowser(fileExtensions, onSubmit);
        }

        public void SelectFiles(string[] fileExtensions, Action<bool, string[]> onSubmit)
        {
            // Forwards to UploadManager; the callback receives a cancel flag and the chosen paths,
            // and the tools' OnFileLoad is passed here.
            UploadManager.Instance.OpenMultipleFilesInFileBrowser(fileExtensions, onSubmit);
        }

        /// <summary>
        /// Pass-through used by the tools' cloud fetches with their own response callbacks.
        /// </summary>
        public void GetAllContentOfType(string type, OnRequestFinishedDelegate callback)
        {
            WebClient.GetAllContentOfType(type,callback);
        }

        /// <summary>
        /// Deletes in two steps: list every item of the type, then delete each one in
        /// OnGotAllOfType.
        /// </summary>
        public void DeleteAllOfType(string type)
        {
            WebClient.GetAllContentOfType(type,OnGotAllOfType);
        }

        private void OnGotAllOfType(HTTPRequest req, HTTPResponse res)
        {
            // A failed listing deletes nothing and logs nothing.
            if (res.IsSuccess)
            {
                var contentModel = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
                int progress = 0;
                int max = contentModel.result.Length;

                foreach (var result in contentModel.result)
                {
                    // Guid.Parse throws on a malformed id, which stops the deletes for the
                    // remaining items.
                    var id = Guid.Parse(result.id);
                    // Deletes are sent without waiting for one another; each completion is logged
                    // on its own.
                    WebClient.DeleteContent(id, OnDeleteComplete);
                    // The bar is updated before progress is incremented, so three items show 0, 1
                    // and 2 of 3.
                    UpdateLoadingSlider(progress,max);
                    progress++;
                }
            }
        }

        private void OnDeleteComplete(HTTPRequest req, HTTPResponse res)
        {
            // Logs the status and message of each single delete.
            WriteToLog($"Delete returned with status-code ({res.StatusCode}) and message: {res.Message}");
        }

        public void UpdateLoadingSlider(int currentValue, int maxValue)
        {
            Canvas.UpdateLoadingBar(currentValue,maxValue);
        }

        public void WriteToLog(string logText)
        {
            Canvas.WriteToLog(logText);
        }

        public void GenericLogResultCallback(HTTPRequest req, HTTPResponse res)
        {
            // Serves as the shared upload callback for the log tools; it only logs the outcome and
            // does not retry.
            var reqResult = res.IsSuccess ? "succeeded" : "failed";

            WriteToLog($"Request {reqResult} with status code: {res.StatusCode} and message: {res.Message}");

        }
    }
}
