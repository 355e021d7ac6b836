/*
 * Provides the shared flow for content tools: picking local files through the studio's file
 * browser and handing the result to a subclass's OnFileLoad, writing collected GeoJSON features to
 * a chosen folder, and fetching all cloud content of the tool's content type. A cloud fetch raises
 * OnGetDataFromCloud first, then OnContentDownloaded once per accepted item. A page such as
 * ContentPagePrefab subscribes to these events to clear and then refill its cloud list.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Newtonsoft.Json;

namespace Dorvorio.DataManagerStudio
{
    public abstract class BaseContentDataManagerTool : IContentDataManagerTool
    {
        /// <summary>
        /// Raised at the start of a cloud fetch, before the request is sent, so listeners can drop
        /// the results of an earlier fetch.
        /// </summary>
        public event Action OnGetDataFromCloud;
        /// <summary>
        /// Raised once per content item accepted from a cloud response; subclasses may filter which
        /// items qualify.
        /// </summary>
        public event Action<CloudFileEventArgs> OnContentDownloaded;

        /// <summary>
        /// GeoJSON features written by SaveMetaFilesToDisk; each needs an "Id" property, which
        /// becomes part of its file name.
        /// </summary>
        protected readonly List<Feature> MetaFiles;
        /// <summary>
        /// Extensions handed to the file picker by LoadLocalRawData; the shown subclasses assign it
        /// in their constructors.
        /// </summary>
        protected string[] FileImportExtensions;

        protected string ContentType
        {
            get;
        }


        /// <summary>
        /// The content type is fixed per instance and is used both as the cloud query type and in
        /// saved file names.
        /// </summary>
        protected BaseContentDataManagerTool(string contentType)
        {
            ContentType = contentType;
            MetaFiles = new List<Feature>();
        }


        public virtual void LoadLocalRawData()
        {
            // The picked paths, or a cancel flag, come back through the OnFileLoad callback.
            DataManagerStudio.Instance.SelectFiles(FileImportExtensions, OnFileLoad);
        }

        protected abstract void OnFileLoad(bool canceled, string[] files);

        public abstract void UploadAll();


        public void SaveMetaFilesToDisk()
        {
            // This only opens a folder picker; the writing happens in OnSelectedOutputFolder once
            // a folder is chosen.
            UploadManager.Instance.OpenFolderInFileBrowser(OnSelectedOutputFolder);
        }

        /// <summary>
        /// The path is joined to the file name with no separator, so it must already end with one.
        /// A canceled pick writes nothing.
        /// </summary>
        protected void OnSelectedOutputFolder(bool canceled, string path)
        {
            if (canceled)
            {
                return;
            }

            foreach (var metaFile in MetaFiles)
            {
                // Example: Id "abc" with content type "NpdWellbore" gives "abc_NpdWellbore.json";
                // a feature without an "Id" property makes the dictionary lookup throw and stops
                // the loop.
                var fileName = $"{metaFile.Properties["Id"]}_{ContentType}.json";

                GeoJsonUtils.SerializeAsJson(path + fileName, metaFile);
            }
        }

        protected void TriggerOnGetDataFromCloudEvent()
        {
            OnGetDataFromCloud?.Invoke();
        }

        protected void TriggerOnContentDownloadedEvent(CloudFileEventArgs args)
        {
            OnContentDownloaded?.Invoke(args);
        }

        public virtual void GetAllFromCloud()
        {
            // Raised before the request, so the cloud list is cleared first and only this fetch's
            // results are shown.
            TriggerOnGetDataFromCloudEvent();

            DataManagerStudio.Instance.GetAllContentOfType(ContentType, OnGotContent);
            DataManagerStudio.Instance.WriteToLog("Getting data from cloud...");
        }

        protected void OnGotContent(HTTPRequest req, HTTPResponse res)
        {
            // Only successful responses are parsed; on failure no event is raised and the response
            // message is logged.
            if (res.IsSuccess)
            {
                var model = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
                // Each item in result becomes one OnContentDownloaded event, in response order.
                foreach (var content in model.result)
                {
                    TriggerOnContentDownloadedEvent(new CloudFileEventArgs(content));
                }

                DataManagerStudio.Instance.WriteToLog($"Got {model.result.Length} Meta data from cloud.");
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog("Could not get Meta data from cloud: " + res.Message);
            }
        }
    }

    /// <summary>
    /// Carries one cloud content item (a Result) to OnContentDownloaded listeners.
    /// </summary>
    public class CloudFileEventArgs : EventArgs
    {
        public Result CloudFiles;


        public CloudFileEventArgs(Result cloudFiles)
        {
            CloudFiles = cloudFiles;
        }
    }
}
