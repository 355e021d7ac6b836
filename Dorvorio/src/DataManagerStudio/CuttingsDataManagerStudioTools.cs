/*
 * Imports cuttings XRF log files and attaches them to matching wellbore content in the cloud,
 * following the same flow as the CPI tool. Each parsed file is wrapped as a CuttingsXrfLog, and a
 * wellbore search by name decides its content id. Only a single match stores the file and adds a
 * row to the Cuttings page. Uploads and cloud listing use the cuttings XRF raw upload name, so the
 * page shows only wellbores that already hold that file.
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
    public class CuttingsDataManagerStudioTools : BaseContentDataManagerTool
    {
        private readonly ILogIo _logIo;
        /// <summary>
        /// Keyed by wellbore id and path; entries exist only for files whose wellbore search
        /// returned exactly one match.
        /// </summary>
        private readonly Dictionary<FileAndId, ICuttingsXrfLog> _localRawData;
        private int _counter;

        /// <summary>
        /// Uses NpdWellbore as its content type, so cloud fetches query wellbore items and uploads
        /// attach to them.
        /// </summary>
        public CuttingsDataManagerStudioTools() : base("NpdWellbore")
        {
            _logIo = new LogIoDev();
            _localRawData = new Dictionary<FileAndId, ICuttingsXrfLog>();
            
            FileImportExtensions = new[] { "dev", "las", "LAS" };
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
                    // Any exception from loading or wrapping the file is handled by the catch
                    // block below.
                    var log = _logIo.LoadFromDisk(file);
                    var wellName = log.WellboreName;

                    
                    // The parsed log is wrapped before the search so the callback can store it
                    // without reading the file again.
                    var cpiRaw = new CuttingsXrfLog(file,wellName,log.NullValues,log.Units,log.Values,null,log.DepthUnitSystem);

                    // Skips only paths already stored, which happens after a successful unique
                    // wellbore match.
                    if (!_localRawData.Any(x=>x.Key.FilePath.Equals(file)))
                    {
                        var filter = new SearchFilterDto(new[]
                        {
                            new QueryParameterDto("AND", "ContentType", "=", "NpdWellbore"),
                            new QueryParameterDto("AND", "properties.Name", "=", wellName)
                        });


                        // The lambda captures this file's wrapped log and path so the callback can
                        // store them under the id it finds.
                        DataManagerStudio.Instance.WebClient.Search(filter, (req, res) =>OnGotWellboreId(req,res,cpiRaw,file));
                    }
                    else
                    {
                        DataManagerStudio.Instance.WriteToLog($"File {file} already imported. Skipping..");
                    }
                }
                catch (Exception e)
                {
                    // A failing file gets a failed row on the Cuttings page with an empty Guid;
                    // the rethrow stops the rest of the pick from loading.
                    DataManagerStudio.Instance.Canvas.Cuttings.AddLocalElement(false,file,new ContentModel(ContentType,Guid.Empty));
                    DataManagerStudio.Instance.WriteToLog("Error: " + e.Message);
                    throw;
                }
            }
        }

        private void OnGotWellboreId(HTTPRequest request, HTTPResponse response,CuttingsXrfLog log,string fileName)
        {
            // A null response is handled like a failed search and is only logged.
            if (response != null && response.IsSuccess)
            {
                var model = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                var features = JsonConvert.DeserializeObject<Feature[]>(model.result.ToString());

                // Zero or several matches leave the file unstored and only log the count.
                if (features.Length == 1)
                {
                    // Throws if ContentId is missing or is not a Guid string.
                    var id = Guid.Parse(features[0].Properties["ContentId"].ToString());
                    var key = new FileAndId(id,fileName);

                    // Add throws if an equal key is already stored; the row appears only after the
                    // entry is stored.
                    _localRawData.Add(key,log);
                    DataManagerStudio.Instance.Canvas.Cuttings.AddLocalElement(true, fileName, new ContentModel(ContentType,id));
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
        /// Differs from the base flow only in routing the response to OnGotWellContent for
        /// filtering.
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
                    // Shows only wellbores carrying a file with the cuttings upload name; the log
                    // reports this filtered count.
                    if (content.files.Any(x => x.fileName.Equals(DataManagerStudioConstants.CuttingsXrfRawUploadName)))
                    {
                        TriggerOnContentDownloadedEvent(new CloudFileEventArgs(content));
                        count++;
                    }
                }

                DataManagerStudio.Instance.WriteToLog($"Got {count} Meta data from cloud.");
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog("Could not get Meta data from cloud: " + res.Message);
            }
        }


        public override void UploadAll()
        {
            foreach (var keyValuePair in _localRawData)
            {
                // Starts one upload per stored file, reported through the studio's generic log
                // callback.
                Upload(keyValuePair.Key.Id);
            }
        }

        private void Upload(Guid id)
        {
            if (Guid.TryParse(id.ToString(), out _))
            {
                var logData = _localRawData.First(x => x.Key.Id.Equals(id));
                // Reads the raw file from disk at upload time; this throws if the file is no
                // longer at the imported path.
                var bytes = System.IO.File.ReadAllBytes(logData.Key.FilePath);

                // Fixed name shared by every cuttings upload and used by the cloud listing filter.
                var fileName = DataManagerStudioConstants.CuttingsXrfRawUploadName;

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
