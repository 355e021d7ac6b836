/*
 * Imports CPI log files (dev or LAS) and attaches them to matching wellbore content in the cloud.
 * Each picked file is parsed through LogIoDev, then the tool searches for an NpdWellbore whose
 * Name equals the log's wellbore name. Only a single match stores the file under that wellbore's
 * ContentId and adds a local row to the CPI page. UploadAll later reads each stored file's raw
 * bytes and uploads them to that content under the CPI upload name. Cloud listing shows only
 * wellbores that already carry such a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.IO.LAS;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.WellLogs;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.DataManagerStudio
{
    public class CpiLogDataManagerStudioTools : BaseContentDataManagerTool
    {
        /// <summary>
        /// Parses files from disk; the parsed values go into the stored CpiLogRaw, while uploads
        /// read the file itself again.
        /// </summary>
        private readonly ILogIo _logIo;
        /// <summary>
        /// Keyed by wellbore id and path; filled only in OnGotWellboreId after a unique wellbore
        /// match, and read by UploadAll.
        /// </summary>
        private readonly Dictionary<FileAndId, CpiLogRaw> _localRawData;
        private int _counter;

        /// <summary>
        /// The content type is NpdWellbore: this tool attaches files to existing wellbore items and
        /// queries those items when fetching from the cloud.
        /// </summary>
        public CpiLogDataManagerStudioTools() : base("NpdWellbore")
        {
            _logIo = new LogIoDev();
            _localRawData = new Dictionary<FileAndId, CpiLogRaw>();
            
            FileImportExtensions = new[] { "dev", "las", "LAS" };
        }

        protected override void OnFileLoad(bool canceled, string[] files)
        {
            if (canceled)
            {
                // A canceled pick logs and returns without touching stored data.
                DataManagerStudio.Instance.WriteToLog("Import canceled.");
                return;
            }


            foreach (var file in files)
            {
                try
                {
                    var log = _logIo.LoadFromDisk(file);
                    var wellName = log.WellboreName;

                    
                    var cpiRaw = new CpiLogRaw(file,wellName,log.NullValues,log.Units,log.Values,log.DepthUnitSystem);

                    // Paths are stored only after their wellbore search has succeeded, so this
                    // skips files that were already matched.
                    if (!_localRawData.Any(x=>x.Key.FilePath.Equals(file)))
                    {
                        var filter = new SearchFilterDto(new[]
                        {
                            new QueryParameterDto("AND", "ContentType", "=", "NpdWellbore"),
                            new QueryParameterDto("AND", "properties.Name", "=", wellName)
                        });


                        // The search result comes back through the callback; the lambda captures
                        // this file's parsed log and path so the result can be tied to them.
                        DataManagerStudio.Instance.WebClient.Search(filter, (req, res) =>OnGotWellboreId(req,res,cpiRaw,file));
                    }
                    else
                    {
                        DataManagerStudio.Instance.WriteToLog($"File {file} already imported. Skipping..");
                    }
                }
                catch (Exception e)
                {
                    // A file that fails to load gets a failed row with an empty Guid; the
                    // exception is then rethrown, so later files in the same pick are not
                    // processed.
                    DataManagerStudio.Instance.Canvas.Cpi.AddLocalElement(false,file,new ContentModel(ContentType,Guid.Empty));
                    DataManagerStudio.Instance.WriteToLog("Error: " + e.Message);
                    throw;
                }
            }
            // Counts only the entries whose wellbore search has already returned.
            DataManagerStudio.Instance.WriteToLog($"Number of Original CPI files: {_localRawData.Values.Count}.");
        }

        private void OnGotWellboreId(HTTPRequest request, HTTPResponse response,CpiLogRaw log,string fileName)
        {
            // A null response is handled like a failed one and is only logged.
            if (response != null && response.IsSuccess)
            {
                var model = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                // The result field is turned into a string and parsed again as a GeoJSON feature
                // array.
                var features = JsonConvert.DeserializeObject<Feature[]>(model.result.ToString());

                // Exactly one match is needed; zero or several matching wellbores log the count
                // and leave the file unstored, so it is never uploaded.
                if (features.Length == 1)
                {
                    // ContentId must hold a Guid string, or Guid.Parse throws inside this
                    // callback.
                    var id = Guid.Parse(features[0].Properties["ContentId"].ToString());
                    var key = new FileAndId(id,fileName);

                    // Dictionary.Add throws if an equal key is already present.
                    _localRawData.Add(key,log);
                    DataManagerStudio.Instance.Canvas.Cpi.AddLocalElement(true, fileName, new ContentModel(ContentType,id));
                }
                else
                {
                    DataManagerStudio.Instance.WriteToLog($"Filter returned {features.Length} results for Wellbore {log.WellboreName}.");
                }
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog($"Could not find Wellbore for {fileName}.");
            }
        }

        /// <summary>
        /// Same as the base flow except that the response goes to OnGotWellContent, which filters
        /// the items.
        /// </summary>
        public override void GetAllFromCloud()
        {
            TriggerOnGetDataFromCloudEvent();

            DataManagerStudio.Instance.GetAllContentOfType(ContentType, OnGotWellContent);
            DataManagerStudio.Instance.WriteToLog("Getting data from cloud...");
        }

        private void OnGotWellContent(HTTPRequest req, HTTPResponse res)
        {
            if (res.IsSuccess)
            {
                var model = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
                var count = 0;

                foreach (var content in model.result)
                {
                    // Only wellbores that already hold a file with the CPI upload name are shown;
                    // others are skipped and not counted.
                    if (content.files.Any(x => x.fileName.Equals(DataManagerStudioConstants.CpiUploadName)))
                    {
                        TriggerOnContentDownloadedEvent(new CloudFileEventArgs(content));
                        count++;
                    }
                }

                // Logs the filtered count, not the number of items returned.
                DataManagerStudio.Instance.WriteToLog($"Got {count} Meta data from cloud.");
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog("Could not get Meta data from cloud: " + res.Message);
            }
        }

        public override void UploadAll()
        {
            // Starts one upload per stored file, each reported through the studio's generic log
            // callback.
            foreach (var keyValuePair in _localRawData)
            {
                Upload(keyValuePair.Key.Id);
            }
        }

        private void Upload(Guid id)
        {
            if (Guid.TryParse(id.ToString(), out _))
            {
                var logData = _localRawData.First(x => x.Key.Id.Equals(id));
                // Uploads the file as it is on disk now, not the parsed data; if the file was
                // moved or deleted since import, ReadAllBytes throws.
                var bytes = System.IO.File.ReadAllBytes(logData.Key.FilePath);

                // Every CPI upload uses this same fixed name, which is also what OnGotWellContent
                // looks for when listing.
                var fileName = DataManagerStudioConstants.CpiUploadName;

                DataManagerStudio.Instance.WebClient.Upload(id, bytes, fileName, DataManagerStudio.Instance.GenericLogResultCallback);
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog(
                    $"{ContentType} - Id: {id} is invalid. Upload skipped.");
            }
        }
    }
}
