/*
 * Imports wellpath files (.dev and .las), parses each one, and searches for an NpdWellbore item
 * whose properties.Name equals the parsed wellbore name. A file is recorded in _localRawData under
 * that item's ContentId, and shown on the canvas, only when exactly one item matches. UploadAll
 * sends each recorded file's raw bytes under WellpathUploadName to its item. GetAllFromCloud
 * raises a download event for each NpdWellbore content item that already holds a file with that
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.Wellpath;
using Dorvorio.Models;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.Wellpath;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using UnityEngine;
using File = System.IO.File;

namespace Dorvorio.DataManagerStudio
{
    public class WellpathDataManagerStudioTools : BaseContentDataManagerTool
    {
        private readonly IWellpathIo _wellpathIo;
        /// <summary>
        /// Maps each matched file path and wellbore ContentId to its parsed wellpath; UploadAll
        /// uploads only the files listed here.
        /// </summary>
        private readonly Dictionary<FileAndId, IWellpathRaw> _localRawData;
        private int _counter;

        public event Action<Guid> OnCreated;
        
        public WellpathDataManagerStudioTools() : base("NpdWellbore")
        {
            _wellpathIo = new WellpathIoPetrelDev();
            _localRawData = new Dictionary<FileAndId, IWellpathRaw>();
            FileImportExtensions = new[] { "dev", "las","LAS" };
        }
        protected override void OnFileLoad(bool canceled, string[] files)
        {
            if (canceled)
            {
                DataManagerStudio.Instance.WriteToLog("Import canceled.");
                return;
            }

            foreach (var file in files)
            {
                try
                {
                    var wellpath = _wellpathIo.LoadFromFile(file);
                    var name = wellpath.Wellbore;

                        // A path that is already recorded is skipped. Paths are recorded only when
                        // the search returns, in OnGotWellboreId.
                        if (!_localRawData.Any(x => x.Key.FilePath.Equals(file)))
                        {
                            var filter = new SearchFilterDto(new []
                            {
                                new QueryParameterDto("AND", "ContentType", "=", "NpdWellbore"),
                                new QueryParameterDto("AND", "properties.Name", "=", name)
                            });
                            // The parsed wellpath and path are captured so the callback can record
                            // them against the found id.
                            DataManagerStudio.Instance.WebClient.Search(filter, (req, res) => OnGotWellboreId(req, res, wellpath, file));
                        }
                        else
                        {
                            DataManagerStudio.Instance.WriteToLog("File " + file + " already imported. Skipping..");
                        }
                }
                catch (Exception e)
                {
                    // The file is listed as failed with Guid.Empty and logged. The exception is
                    // then rethrown, so files after it are not processed.
                    DataManagerStudio.Instance.Canvas.Wellpaths.AddLocalElement(false, file,
                        new ContentModel(ContentType, Guid.Empty));
                    DataManagerStudio.Instance.WriteToLog("Error: " + e.Message);
                    throw;
                }
            }
        }
        private void OnGotWellboreId(HTTPRequest request, HTTPResponse response, IWellpathRaw wellpath, string fileName)
        {
            if (response != null && response.IsSuccess)
            { 
                var resultObject = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                // The result field is serialized back to text and deserialized as GeoJSON
                // features.
                var cosmosResults = JsonConvert.DeserializeObject<Feature[]>(resultObject.result.ToString());
                // Zero or several matches are logged and the file is not recorded. For example,
                // two items with the same name give "Filter returned 2 results".
                if (cosmosResults.Length == 1)
                {
                    // The wellbore's content id is read from the feature's ContentId property.
                    var id = Guid.Parse(cosmosResults[0].Properties["ContentId"].ToString());
                    var fileAndId = new FileAndId(id, fileName);
                    _localRawData.Add(fileAndId, wellpath);
                    DataManagerStudio.Instance.Canvas.Wellpaths.AddLocalElement(true, fileName,
                        new ContentModel(ContentType, id));
                }
                else
                {
                    DataManagerStudio.Instance.WriteToLog($"Filter returned {cosmosResults.Length} results for Wellbore {wellpath.Wellbore}.");
                }
            }
            else
            {
                // A null response and a failed search are both reported as a missing wellbore.
                DataManagerStudio.Instance.WriteToLog("Could not find Wellbore for " + fileName + ".");
            }
        }
        public override void GetAllFromCloud()
        {
            // Listeners are notified before the request is sent.
            TriggerOnGetDataFromCloudEvent();
            DataManagerStudio.Instance.GetAllContentOfType(ContentType, OnGotWellContent);
            DataManagerStudio.Instance.WriteToLog("Getting data from cloud...");
        }
        private void OnGotWellContent(HTTPRequest req, HTTPResponse res)
        {
            if (res.IsSuccess)
            { 
                var resultObject = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
                var resultsCount = 0;
                foreach (var content in resultObject.result)
                {
                    // Only items that already hold the wellpath upload file are reported and
                    // counted; other wellbores are ignored.
                    if (content.files.Any(x => x.fileName.Equals(DataManagerStudioConstants.WellpathUploadName)))
                    {
                        TriggerOnContentDownloadedEvent(new CloudFileEventArgs(content));
                        resultsCount++;
                    }
                }
                DataManagerStudio.Instance.WriteToLog($"Got {resultsCount} Meta data from cloud.");
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog("Could not get Meta data from cloud: " + res.Message);

            }
        }
        public override void UploadAll()
        {
            // One upload is made per recorded file, to the wellbore id it was matched to.
            foreach (var kvp in _localRawData)
            {
                Upload(kvp.Key.Id);
            }
        } 
        private void Upload(Guid id)
        {
            Guid gId;
            var isGuid = Guid.TryParse(id.ToString(), out gId);
            if (isGuid)
            {
                // The file is read from disk at upload time, so it must still exist at the path
                // recorded during import.
                var kvp = _localRawData.First(x => x.Key.Id.Equals(id));
                byte[] fileBytes = File.ReadAllBytes(kvp.Key.FilePath);
                // Every wellpath uses the same upload name, which is the name OnGotWellContent
                // looks for.
                var fileName =  DataManagerStudioConstants.WellpathUploadName;
                DataManagerStudio.Instance.WebClient.Upload(id, fileBytes, fileName, DataManagerStudio.Instance.GenericLogResultCallback);
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog(string.Format("{0} - Id: {1} is invalid. Upload skipped.", ContentType, id));
            }
        }
    }
}
