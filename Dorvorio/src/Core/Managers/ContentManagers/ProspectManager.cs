/*
 * Keeps an in-memory list of loaded prospects and connects it to the web client for cloud saving,
 * loading, exporting, table building and deletion. Prospects enter the list from JSON text or
 * through AddProspect and UpdateProspect; the last two then upload the prospect and retry a failed
 * upload. Raw prospect data is fetched first through a search, with a chain of content,
 * download-URL and file requests as the fallback. Deletion runs three independent lookups per
 * prospect, and the prospect's own drawing item is removed only after its raw data records are
 * gone. Results come back through callbacks and the two public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.NPD.Prospect;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.GeoJson.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Random = System.Random;
using Dorvorio.Shared.Models.GeoJson.Utils;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Serves several manager interfaces at once, so the same prospect list backs lookup, export
    /// and delete.
    /// </summary>
    public class ProspectManager : IProspectManager, IExportManager, IDeleteManager
    {
        /// <summary>
        /// Raised with the ids of newly parsed prospects; LoadProspectFromText always passes
        /// exactly one id.
        /// </summary>
        public Action<Guid[]> OnProspectAdded { get; set; }
        /// <summary>
        /// Raised once for each prospect whose raw data GetTableDataForProspects manages to
        /// download and parse.
        /// </summary>
        public Action<Dictionary<string, object>> OnGotTableData { get; set; }
        private readonly INpdProspectIo _ioNpdProspect;
        /// <summary>
        /// Holds prospects in the order they were added; UpdateProspect replaces an entry in place,
        /// so its position is kept.
        /// </summary>
        private readonly List<INpdProspect> _npdProspects;

        /// <summary>
        /// Counts failed uploads per request object, so a resent request can be matched to its
        /// earlier failures when its callback runs again.
        /// </summary>
        private readonly Dictionary<HTTPRequest, int> _retryRequests = new Dictionary<HTTPRequest, int>();
        
        private const int MaxRetries = 5;

        public ProspectManager()
        {
            _ioNpdProspect = new NpdProspectIoJsonNet();
            _npdProspects = new List<INpdProspect>();
        }
        /// <summary>
        /// Parses before adding, so when LoadFromText throws, the list stays unchanged and no event
        /// is raised. The exception is logged and then rethrown to the caller.
        /// </summary>
        public void LoadProspectFromText(string jsonText)
        {
            try
            {
                var newProspect = _ioNpdProspect.LoadFromText(jsonText);
                _npdProspects.Add(newProspect);
                OnProspectAdded?.Invoke(new[] { newProspect.ContentId});
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Looks up every id in the loaded list and passes the matches to the IO layer. First
        /// throws InvalidOperationException for an id that is not loaded. A duplicate id is
        /// exported twice.
        /// </summary>
        public void Export(string destination, List<Guid> ids)
        {
            var list = new List<INpdProspect>();
            foreach (var id in ids)
            {
                list.Add(_npdProspects.First(x => x.ContentId.Equals(id)));
            }

            // A single file is chosen only when exactly one prospect is exported; two or more ids
            // give separate files.
            var singleFile = list.Count() == 1;
            _ioNpdProspect.Export(destination, singleFile, list);
        }

        /// <summary>
        /// Exports the whole live list, with the file layout left to the caller.
        /// </summary>
        public void ExportAllProspects(string destination, bool singleFile)
        {
            _ioNpdProspect.Export(destination, singleFile, _npdProspects);
        }
        
        /// <summary>
        /// Receives the drawing feature built from the prospect, with success false once the upload
        /// retries are used up.
        /// </summary>
        public delegate void OnSaveToCloudFinishedDelegate(Feature f, bool success);

        /// <summary>
        /// The prospect goes into the local list before the upload starts, so it stays there even
        /// when the upload fails.
        /// </summary>
        public void AddProspect(INpdProspect newProspect, OnSaveToCloudFinishedDelegate callback)
        {
            _npdProspects.Add(newProspect);
            SaveProspectApi(newProspect, callback);
        }

        //If the replaceTuple exists, we want to replace this tuple with the new one.
        //if it is null, we want to add it.
        public void UpdateProspect(Guid idToReplace, INpdProspect newProspectData, OnSaveToCloudFinishedDelegate callback)
        {
            // Matches on ContentId. When no entry matches, the new data is appended.
            var prospect = _npdProspects.FirstOrDefault(x => x.ContentId.Equals(idToReplace));

            if (prospect != null)
            {
                var index = _npdProspects.IndexOf(prospect);
                _npdProspects[index] = newProspectData;
            }
            else
            {
                _npdProspects.Add(newProspectData);
            }

            SaveProspectApi(newProspectData, callback);
        }

        /// <summary>
        /// Searches for the ProspectRaw item whose ReferenceContentId equals id. If the search
        /// fails, returns no body or finds no item, the blob chain in TryLoadRawDataFromBlob is
        /// used instead.
        /// </summary>
        public void GetNpdProspectRawFromCloud(Guid id, Action<INpdProspect, bool> onLoaded)
        {
            var searchFilter = new SearchFilterDto(new[]
            {
                new QueryParameterDto("AND", "ContentType", "=", "ProspectRaw"),
                new QueryParameterDto("AND", "ReferenceContentId", "=", id)
            });

            SessionManager.Instance.WebClient.Search(searchFilter, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    // The search result is read as text and parsed a second time into JSON
                    // objects, one for each stored item.
                    var cosmosItems = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                    
                    if (cosmosItems != null)
                    {
                        var itemResult = JsonConvert.DeserializeObject<JObject[]>(cosmosItems.result.ToString());
                        // Exactly one ProspectRaw record is expected. With more than one,
                        // onLoaded(null, false) is called after the block below.
                        if(itemResult.Length <= 1)
                        {
                            if (itemResult.Length == 0)
                            {
                                //Legacy case:
                                TryLoadRawDataFromBlob(id, onLoaded);
                                return;
                            }
                    
                            var data = itemResult[0].ToString();
                            // Raw data read from a search item uses a separate loader from the one
                            // used for blob files.
                            var loadedPropspect = _ioNpdProspect.LoadFromRawDataCosmos(data);
                            // When the raw data cannot be parsed, onLoaded(null, false) is
                            // called as well.
                            if (loadedPropspect != null)
                            {
                                onLoaded.Invoke(loadedPropspect, true);
                                return;
                            }
                        }
                        Debug.LogError($"Can't load raw data of prospect with id: {id}");
                        onLoaded?.Invoke(null, false);
                    }
                    else
                    {
                        //Legacy case:
                        TryLoadRawDataFromBlob(id, onLoaded);
                        return;
                    }
                }
                else
                {
                    //Legacy case:
                    TryLoadRawDataFromBlob(id, onLoaded);
                }
            });
        }

        /// <summary>
        /// Chains four requests: content metadata, a search for rawdata.json among its files, a
        /// download URL for that file, and then the file itself. Any failed step logs and calls
        /// onLoaded(null, false), so the callback runs once on every path.
        /// </summary>
        private void TryLoadRawDataFromBlob(Guid id, Action<INpdProspect, bool> onLoaded)
        {
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var c = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    // When the content lookup reports no success, onLoaded(null, false) is called.
                    if (c.success)
                    {
                        // The file name is compared in lower case, so RawData.json and
                        // rawdata.json both match.
                        var file = c.result.files.FirstOrDefault(f => f.fileName.ToLower() == "rawdata.json");
                        if (file != null)
                        {
                            // The download URL is asked for with the id returned in the content
                            // record rather than the id passed in.
                            SessionManager.Instance.WebClient.GetDownloadUrl(Guid.Parse(c.result.id), file.fileName, (req2, res2) =>
                            {
                                if (res2 != null && res2.IsSuccess)
                                {
                                    var downloadUrl = JsonConvert.DeserializeObject<GetDownloadUrlModel>(res2.DataAsText);
                                    SessionManager.Instance.WebClient.GetContentFromUrl(downloadUrl.result, (req3, res3) =>
                                    {
                                        if (res3 != null && res3.IsSuccess)
                                        {
                                            var loadedProspect = _ioNpdProspect.LoadFromText(res3.DataAsText);
                                            onLoaded.Invoke(loadedProspect, true);
                                        }
                                        else
                                        {
                                            Debug.LogError(res3.FormatMessage());
                                            onLoaded?.Invoke(null, false);
                                        }
                                    });
                                }
                                else
                                {
                                    Debug.LogError(res2.FormatMessage());
                                    onLoaded?.Invoke(null, false);
                                }
                            });
                        }
                        else
                        {
                            Debug.LogError($"Can't find rawdata.json of prospect with id: {id}");
                            onLoaded?.Invoke(null, false);
                        }
                    }
                    else
                    {
                        Debug.LogError($"Content lookup failed for prospect with id: {id}");
                        onLoaded?.Invoke(null, false);
                    }
                }
                else
                {
                    Debug.LogError(res.FormatMessage());
                    onLoaded?.Invoke(null, false);
                }
            });
        }

        /// <summary>
        /// Starts one download per id without waiting for the others. An id whose URL or file
        /// request fails gives no event and no error report, so callers cannot count on one event
        /// per id.
        /// </summary>
        public void GetTableDataForProspects(List<Guid> ids)
        {
            foreach (var id in ids)
            {
                // Here the file name is passed exactly as RawData.json, unlike the lower-case
                // match in TryLoadRawDataFromBlob.
                SessionManager.Instance.WebClient.GetDownloadUrl(id, "RawData.json", (req, res) =>
                {
                    if (res != null && res.IsSuccess)
                    {
                        var file = JsonConvert.DeserializeObject<GetDownloadUrlModel>(res.DataAsText);
                        SessionManager.Instance.WebClient.GetContentFromUrl(file.result, (req2, res2) =>
                        {
                            if (res2 != null && res2.IsSuccess)
                            {
                                // Parses with its own IO instance, and the result is never added
                                // to the loaded list.
                                var npdIo = new NpdProspectIoJsonNet();
                                var loaded = npdIo.LoadFromText(res2.DataAsText);
                                // Flattens the prospect into column name and value pairs. The
                                // nested probability values get names in parentheses, and
                                // ReferenceContentId lets the receiver tell which prospect a row
                                // belongs to.
                                var dict = new Dictionary<string, object>() { 
                                    { "Name",  loaded.Name }, 
                                    { "ReportedByCompany",  loaded.ReportedByCompany }, 
                                    { "Block",  loaded.Block },
                                    { "ProspectType", loaded.ProspectType },
                                    { "Case", loaded.Case },
                                    { "ReferenceDocument", loaded.ReferenceDocument },
                                    { "AssessmentYear", loaded.AssessmentYear },
                                    { "StructuralElement", loaded.StructuralElement },
                                    { "TypeOfTrap", loaded.TypeOfTrap },
                                    { "WaterDepthMeterMsl", loaded.WaterDepthMeterMsl },
                                    { "SeismicDatabase", loaded.SeismicDatabase },
                                    { "Probability(TotalCase)", loaded.Probability.TotalCase },
                                    { "Probability(OilCase)", loaded.Probability.OilCase },
                                    { "Probability(GasCase)", loaded.Probability.GasCase },
                                    { "Probability(OilAndGasCase)", loaded.Probability.OilAndGasCase },
                                    { "Probability(ReservoirP1)", loaded.Probability.ReservoirP1 },
                                    { "Probability(TrapP2)", loaded.Probability.TrapP2 },
                                    { "Probability(ChargeP3)", loaded.Probability.ChargeP3 },
                                    { "Probability(RetentionP4)", loaded.Probability.RetentionP4 },
                                    { "ReferenceContentId", loaded.ContentId }
                                };
                            
                                OnGotTableData?.Invoke(dict);
                            }
                        });
                    }
                });

            }
        }

        /// <summary>
        /// Converts the polygon midpoint from latitude and longitude to a UTM coordinate and stores
        /// it in the base properties. Type and Play are then added, and the feature gets the
        /// polygon geometry and a bounding box taken from it.
        /// </summary>
        public Feature GetDrawingData(INpdProspect prospect)
        {
            var centerPosition = prospect.GetPolygon().FindMidPointLatLonPosition();
            var userPos = GeoConversions.LatLonToUtmCoordinate(centerPosition.Latitude, centerPosition.Longitude, 0);

            var originalValue = prospect;
            var prospectData = FeatureExtensions.CreateBaseProperties(prospect.ContentType, prospect.ContentId, prospect.Name, DataType.Prospect, userPos);

            prospectData.Add("Type", originalValue.ProspectType);
            prospectData.Add("Play", originalValue.Play);

            var featureSurface = new Feature(prospect.GetPolygon(), prospectData);
            featureSurface.CreateAndAddBoundingBox(featureSurface.Geometry);
            return featureSurface;
        }

        public List<Feature> GetDrawingData(List<INpdProspect> prospects)
        {
            // Keeps the input order, producing one feature per prospect.
            return prospects.Select(GetDrawingData).ToList();
        }

        public INpdProspect GetNpdProspectById(Guid id)
        {
            return _npdProspects.FirstOrDefault(x => x.ContentId.Equals(id));
        }
        public IList<INpdProspect> GetAllNpdProspects()
        {
            // Returns the live list rather than a copy, so changes made by the caller change the
            // manager's state.
            return _npdProspects;
        }

        /// <summary>
        /// Builds a placeholder prospect, wraps it in a Feature at position 0,0 and reads the
        /// property names from that feature. The keys therefore follow the properties the feature
        /// builds from a prospect, not the values of any loaded one.
        /// </summary>
        public string[] GetProspectKeys
        {
            get
            {
                var keyList = new List<string>();
                var o = new NpdProspect("", Guid.Empty, ProspectType.NotSet, HydrocarbonCase.LowCase, "Not Set");
                var f = new Feature(new Point(new Position(0, 0)), o);
                foreach (var key in f.Properties.Keys)
                {
                    if (key != null)
                        keyList.Add(key);
                }
                return keyList.ToArray();
            }
        }

        /// <summary>
        /// Uploads with a fixed file name, source type and country, and with the current session
        /// user's name. Success calls back with the drawing feature and true.
        /// </summary>
        private void SaveProspectApi(INpdProspect prospect, OnSaveToCloudFinishedDelegate callback)
        {
            var fileName = "prospect_import.json";
            var sourceType = "ImportModal";
            var user = SessionManager.Instance.CurrentUserInfo.Name;
            var countryCode = Country.Norway;
            
            SessionManager.Instance.WebClient.CreateOrUpdateProspect(prospect, sourceType, user, countryCode, fileName, (req, res) =>
            {
                if(res.IsNonNullAndSuccess())
                {
                    callback?.Invoke(GetDrawingData(prospect), true);
                }
                else 
                {
                    // Retry trace: the first failure stores 0, logs Retries: 0, stores 1 and
                    // resends. The failures that follow, with counts 1 to 5, each log, increment
                    // and resend. The failure seen with count 6 calls back false, which makes
                    // seven sends in total.
                    if (_retryRequests.TryGetValue(req, out var tries))
                    {
                        if (tries <= MaxRetries)
                        {
                            // Post-increment, so the log shows the count from before this retry.
                            int retries = _retryRequests[req]++;
                            Debug.LogError($"Failed uploading prospect: {prospect.Name}. Retries: {retries}");
                            req.Send();
                        }
                        else
                        {
                            callback?.Invoke(GetDrawingData(prospect), false);
                            Debug.LogError("ProspectManager.SaveProspectApi failed. " + res.FormatMessage());
                            return;
                        }
                    }
                    else
                    {
                        _retryRequests.Add(req, 0);
                        int retries = _retryRequests[req]++;
                        Debug.LogError($"Failed uploading prospect: {prospect.Name}. Retries: {retries}");
                        req.Send();
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Starts DeleteSingle for every id and reports once, after all of them have called back.
        /// Failure is reported if any single delete failed.
        /// </summary>
        public void DeleteMultiple(List<Guid> ids, Action<bool, string> onFinished)
        {
            // Keyed by outcome, so only the first message for success and the first for failure
            // are kept. For example, with results true, false "A" and false "B", the report is
            // false with "A".
            var actions = new Dictionary<bool, string>();
            var remaining = ids.Count;
            Action report = () =>
            {
                if (actions.ContainsKey(false))
                    onFinished?.Invoke(false, actions[false]);
                else
                    onFinished?.Invoke(true, "Delete operation was successful.");
            };
            foreach (var id in ids)
            {
                // Each DeleteSingle calls back once; the result is reported after the last one.
                DeleteSingle(id, (success, message) =>
                {
                    if (!actions.ContainsKey(success))
                        actions.Add(success, message);
                    if (--remaining == 0)
                        report();
                });
            }

            // With no ids there is nothing to wait for, so the result is reported at once.
            if (ids.Count == 0)
                report();
        }

        /// <summary>
        /// Starts three lookups side by side: filter data, info panel data and raw data. Only the
        /// raw-data branch reaches onFinished. Filter and info panel items are deleted in the
        /// background and their results are only logged, so they do not change the outcome passed
        /// to onFinished.
        /// </summary>
        public void DeleteSingle(Guid id, Action<bool, string> onFinished)
        {
            SessionManager.Instance.WebClient.GetFilterDataForContent(id, (req, res) =>
            {
                if (res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetFilterDataForContentModel>(res.DataAsText);
                    foreach (FilterDataDto filterData in model.result)
                    {
                        // Each linked filter item is deleted in two steps, the Cosmos item first
                        // and then its content, and the content is removed only when the first
                        // step succeeds.
                        Guid filterId = Guid.Parse(filterData.ContentId);
                        SessionManager.Instance.WebClient.DeleteCosmosItem(filterId, ContentTypeConstants.FilterData,
                            FileNameConstants.FilterDataFileName, (req2, res2) =>
                            {
                                Debug.Log($"Prospect FilterData Cosmos Item deleted with a result of {res2?.StatusCode}: {res2?.Message}");
                                if (res2 != null && res2.IsSuccess)
                                {
                                    SessionManager.Instance.WebClient.DeleteContent(filterId, (req3, res3) =>
                                    {
                                        Debug.Log($"FilterData Content deleted with a result of {res3?.StatusCode} {res3?.Message}.");
                                    });
                                }
                            });
                    }
                }
            });

            SessionManager.Instance.WebClient.GetInfoPanelDataForContent(id, (req, res) =>
            {
                if (res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetInfoPanelFromCosmosModel>(res.DataAsText);
                    foreach (var infoPanelData in model.result)
                    {
                        // Follows the same two-step deletion as for the filter items, applied to
                        // each linked info panel record.
                        Guid infoPanelId = Guid.Parse(infoPanelData.ContentId);
                        SessionManager.Instance.WebClient.DeleteCosmosItem(infoPanelId, ContentTypeConstants.InfoPanel,
                            FileNameConstants.InfoPanelDataFileName, (req2, res2) =>
                            {
                                Debug.Log($"Prospect InfoPanel Cosmos Item deleted with a result of {res2?.StatusCode}: {res2?.Message}");
                                if (res2 != null && res2.IsSuccess)
                                {
                                    SessionManager.Instance.WebClient.DeleteContent(infoPanelId,
                                        (req3, res3) =>
                                        {
                                            Debug.Log(
                                                $"InfoPanel Content deleted with a result of {res3?.StatusCode} {res3?.Message}.");
                                        });
                                }
                            });
                    }
                }
            });

            SessionManager.Instance.WebClient.GetRawDataForContent("Prospect", id, (req, res) =>
            {
                if (res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetRawDataModel>(res.DataAsText);
                    // The prospect's own drawing data item and content are deleted once, after
                    // every raw data record and its content have been deleted, or at once when
                    // there is no raw data record.
                    var pending = model.result.Length;
                    var rawFailed = false;
                    if (pending == 0)
                        DeleteProspectDrawing(id, onFinished);
                    // Counts down the records. A single failed record marks the whole batch as
                    // failed. For example, with three records where the second fails, the third
                    // callback reaches zero and reports failure without deleting the drawing.
                    Action<bool> rawDone = ok =>
                    {
                        rawFailed |= !ok;
                        if (--pending > 0)
                            return;
                        if (rawFailed)
                            onFinished?.Invoke(false, $"Failed deleting raw data of prospect with id: {id}");
                        else
                            DeleteProspectDrawing(id, onFinished);
                    };
                    foreach (Dictionary<string,object> rawData in model.result)
                    {
                        // The record's id is read from its ContentId entry. Both the Cosmos item
                        // and the content are deleted for that id, and only then is rawDone called
                        // with success.
                        Guid rawId = Guid.Parse(rawData["ContentId"].ToString());
                        SessionManager.Instance.WebClient.DeleteCosmosItem(rawId, "ProspectRaw",
                            FileNameConstants.RawDataFileName, (req2, res2) =>
                            {
                                Debug.Log($"Prospect RawData Cosmos Item deleted with a result of {res2?.StatusCode}: {res2?.Message}");
                                if (res2 != null && res2.IsSuccess)
                                {
                                    SessionManager.Instance.WebClient.DeleteContent(rawId, (req3, res3) =>
                                    {
                                        Debug.Log($"Prospect RawData Content deleted with a result of {res3?.StatusCode} {res3?.Message}.");
                                        rawDone(res3 != null && res3.IsSuccess);
                                    });
                                }
                                else
                                    rawDone(false);
                            });
                    }
                }
                else
                    onFinished?.Invoke(false, res.FormatMessage());
            });
        }

        /// <summary>
        /// Deletes the prospect's drawing Cosmos item and then its content. The result passed to
        /// onFinished is that of the content deletion, or failure when the item deletion failed.
        /// </summary>
        private void DeleteProspectDrawing(Guid id, Action<bool, string> onFinished)
        {
            SessionManager.Instance.WebClient.DeleteCosmosItem(id, "Prospect",
                FileNameConstants.DrawingDataFileName, (req4, res4) =>
                {
                    Debug.Log($"Prospect DrawingData Cosmos Item deleted with a result of {res4?.StatusCode}: {res4?.Message}");
                    if (res4.IsSuccess)
                    {
                        SessionManager.Instance.WebClient.DeleteContent(id, (req5, res5) =>
                        {
                            Debug.Log(
                                $"Prospect deleted with a result of {res5?.StatusCode} {res5?.Message}.");
                            onFinished?.Invoke(res5 != null && res5.IsSuccess, $"Prospect deleted with a result of {res5?.StatusCode} {res5?.Message}.");
                        });
                    }
                    else
                        onFinished?.Invoke(false, $"Prospect DrawingData Cosmos Item deleted with a result of {res4?.StatusCode}: {res4?.Message}");
                });
        }
    }
}
