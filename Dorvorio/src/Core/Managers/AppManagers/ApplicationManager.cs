/*
 * Keeps an in-memory list of application areas and saves each added or updated area to the cloud
 * through the session's web client. After the save, it reports a GeoJSON feature built from the
 * area. GetDrawingData builds that feature from the area's multipolygon, base properties, year,
 * operator and a bounding box. Loading fetches a raw JSON file through chained requests and parses
 * it with the IO helper. DeleteSingle removes the content and its drawing, filter and info panel
 * items, and DeleteMultiple runs DeleteSingle for each id and counts the callbacks down to one
 * combined result. All network work is asynchronous, so results arrive only through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Shared.Models.NPD.Applications;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson.Models;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Feature = GeoJSON.Net.Feature.Feature;
using Dorvorio.Shared.Models.GeoJson.Utils;
using ApplicationAreaIoJsonNet = Dorvorio.IO.NPD.Applications.ApplicationAreaIoJsonNet;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class ApplicationManager : IApplicationManager, IDeleteManager
    {
        /// <summary>
        /// Used by both save paths, which always hand back a feature and use the flag only to
        /// report whether the cloud save succeeded.
        /// </summary>
        public delegate void OnSaveToCloudFinishedDelegate(Feature f, bool success);

        /// <summary>
        /// Set once in the constructor and used only to parse the downloaded raw text in
        /// GetApplicationAreaRawFromCloud.
        /// </summary>
        private readonly IApplicationAreaIo _applicationAreaIo;
        /// <summary>
        /// Written only by AddApplication and UpdateApplication. UpdateApplication also reads it to
        /// find the entry to replace.
        /// </summary>
        private readonly List<IApplicationArea> _areas = new List<IApplicationArea>();
        /// <summary>
        /// Derives the property keys by serialising an empty ApplicationArea into a Feature, so the
        /// list follows the model's own properties and null keys are dropped.
        /// </summary>
        public string[] GetApplicationAreaKeys
        {
            get
            {
                var res = new List<string>();
                
                // Only the property names of the serialised feature are read, so the empty name
                // and Guid.Empty never show up in the result.
                var obj = new ApplicationArea(string.Empty, Guid.Empty);
                // The point at (0,0) is only there to satisfy the Feature constructor; only the
                // properties are read.
                var feature = new Feature(new Point(new Position(0,0)), obj);
                // The keys come from the properties that the Feature constructor serialises from
                // the object, so adding a property to ApplicationArea adds a key here.
                var keys = feature.Properties.Keys;
                foreach (var key in keys)
                {
                    if (key != null)
                    {
                        res.Add(key);
                    }
                }

                return res.ToArray();
            }
        }

        /// <summary>
        /// No request is made here. Network work starts only when one of the methods below is
        /// called.
        /// </summary>
        public ApplicationManager()
        {
            _applicationAreaIo = new ApplicationAreaIoJsonNet();
        }

        public void AddApplication(IApplicationArea area, OnSaveToCloudFinishedDelegate callback)
        {
            // The local list is updated before the save finishes and is not rolled back if the
            // cloud save fails.
            _areas.Add(area);
            SaveApplicationAreaApi(area, callback);
        }

        /// <summary>
        /// If the list holds several areas with the same ContentId, only the first one found is
        /// replaced. In either branch, the new area is saved to the cloud afterwards.
        /// </summary>
        public void UpdateApplication(Guid idToReplace, IApplicationArea area, OnSaveToCloudFinishedDelegate callback)
        {
            // Replaces in place to keep list order; an unknown id is treated as an add.
            var currentArea = _areas.FirstOrDefault(x => x.ContentId.Equals(idToReplace));
            if (currentArea != null)
            {
                var index = _areas.IndexOf(currentArea);
                _areas[index] = area;
            }
            else
            {
                _areas.Add(area);
            }

            SaveApplicationAreaApi(area, callback);
        }

        /// <summary>
        /// Each branch shown ends in exactly one onLoaded call, with either the parsed area and
        /// true or null and false.
        /// </summary>
        public void GetApplicationAreaRawFromCloud(Guid id, Action<IApplicationArea, bool> onLoaded)
        {
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    // When the response succeeds but result.success is false, onLoaded reports
                    // a failed load.
                    if (result.success)
                    {
                        // The file name is matched case-insensitively. Loading takes three chained
                        // requests: content metadata, download URL, then the file itself.
                        var rawFile = result.result.files.FirstOrDefault(f => f.fileName.ToLower() == "rawdata.json");
                        if (rawFile != null)
                        {
                            // The download URL is requested with the id taken from the metadata
                            // response rather than the id passed in, together with the matched
                            // file's own name.
                            SessionManager.Instance.WebClient.GetDownloadUrl(Guid.Parse(result.result.id), rawFile.fileName, (req2, res2) =>
                            {
                                if (res2 != null && res2.IsSuccess)
                                {
                                    var url = JsonConvert.DeserializeObject<GetDownloadUrlModel>(res2.DataAsText);
                                    // The deserialised result is used as the address of the third
                                    // request, which downloads the raw JSON text.
                                    SessionManager.Instance.WebClient.GetContentFromUrl(url.result, (req3, res3) =>
                                    {
                                        if (res3 != null && res3.IsSuccess)
                                        {
                                            // The parsed area is reported as a success without a
                                            // null check on what LoadFromText returns.
                                            var area = _applicationAreaIo.LoadFromText(res3.DataAsText);
                                            onLoaded?.Invoke(area, true);
                                        }
                                        else
                                        {
                                            UnityEngine.Debug.LogError(res3.FormatMessage());
                                            onLoaded?.Invoke(null, false);
                                        }
                                    });
                                }
                                else
                                {
                                    UnityEngine.Debug.LogError(res2.FormatMessage());
                                    onLoaded?.Invoke(null, false);
                                }
                            });
                        }
                        else
                        {
                            UnityEngine.Debug.LogError($"Can't find rawdata.json of prospect with id: {id}");
                            onLoaded?.Invoke(null, false);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError($"Content request for id {id} returned success false.");
                        onLoaded?.Invoke(null, false);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(res.FormatMessage());
                    onLoaded?.Invoke(null, false);
                }
            });
        }

        private void SaveApplicationAreaApi(IApplicationArea area, OnSaveToCloudFinishedDelegate callback)
        {
            // Every area is saved with the same input tag and file name, under the current user's
            // display name. CurrentUserInfo must be set, because its Name is read before any
            // request is sent.
            var inputData = "ImportModal";
            var displayName = SessionManager.Instance.CurrentUserInfo.Name;
            var filename = "application_import.json";
            
            SessionManager.Instance.WebClient.CreateOrUpdateApplicationArea(area, inputData, displayName, filename, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    // The feature is rebuilt from the local area on both outcomes, so the caller
                    // gets drawing data even when the save failed.
                    callback?.Invoke(GetDrawingData(area), true);
                }
                else
                    callback?.Invoke(GetDrawingData(area), false);
            });
        }

        /// <summary>
        /// The midpoint of the multipolygon, in latitude and longitude, is converted to UTM and
        /// stored in the base properties. The feature's geometry stays the multipolygon itself.
        /// </summary>
        public Feature GetDrawingData(IApplicationArea area)
        {
            //Calculates middle point for placing area on the map when Client initially generates a feature of type Application Area
            var midPoint = area.GetMultiPolygon().FindMidPointLatLonPosition();
            var utmMiddlePosition = GeoConversions.LatLonToUtmCoordinate(midPoint.Latitude, midPoint.Longitude, 0.0);
            
            var dictionary = FeatureExtensions.CreateBaseProperties(area.ContentType, area.ContentId, area.Name, Dorvorio.Shared.Models.Internal.DataManagement.DataType.ApplicationArea, utmMiddlePosition);
            dictionary.Add("ApplicationYear", area.ApplicationYear);
            dictionary.Add("Operator", area.OperatorApplicantName);

            // GetMultiPolygon is called again here, so the geometry is built twice per feature.
            var feature = new Feature(area.GetMultiPolygon(), dictionary);
            
            IGeometryObject geometryObject = feature.Geometry;
            // The bounding box is computed from the feature's own geometry, so it covers the whole
            // multipolygon and not just the midpoint.
            feature.CreateAndAddBoundingBox(geometryObject);
            
            return feature;
        }
        
        /// <summary>
        /// One failure message is kept per outcome, the first to arrive. The result is reported
        /// once every delete has called back.
        /// </summary>
        public void DeleteMultiple(List<Guid> ids, Action<bool, string> onFinished)
        {
            // Keyed by the success flag, so this holds at most two entries, one message per
            // outcome.
            var actions = new Dictionary<bool, string>();
            // Shared by all the callbacks through the closure. For example, with three ids the
            // count falls 3, 2, 1, 0, and only the callback that reaches 0 calls Finish. Duplicate
            // ids are deleted and counted separately.
            var remaining = ids.Count;

            foreach (var id in ids)
            {
                DeleteSingle(id, (success, message) =>
                {
                    if (!actions.ContainsKey(success))
                    {
                        actions.Add(success, message);
                    }
                    if (--remaining == 0)
                    {
                        Finish();
                    }
                });
            }
            
            // With an empty list, no callback ever runs to count down. Finish is called directly
            // and reports success.
            if (ids.Count == 0)
            {
                Finish();
            }

            // For example, two successes and one failure report false with the failure message.
            // With no failures, the fixed success text is reported instead of any stored message.
            void Finish()
            {
                if (actions.ContainsKey(false))
                {
                    onFinished?.Invoke(false, actions[false]);
                }
                else
                {
                    onFinished?.Invoke(true, "Delete operation was successful.");
                }
            }
        }

        /// <summary>
        /// The four deletes run independently and are not ordered; onFinished reports the content
        /// delete, and the other results are only logged.
        /// </summary>
        public void DeleteSingle(Guid id, Action<bool, string> onFinished)
            {
                //Delete DrawingData
                SessionManager.Instance.WebClient.DeleteCosmosItem(id,
                    "ApplicationArea",
                    Dorvorio.Shared.Models.Internal.FileNameConstants.DrawingDataFileName,
                    (req2, res2) =>
                    {
                        UnityEngine.Debug.Log($"ApplicationArea DrawingData Cosmos Item deleted with a result of " +
                                     $"{res2?.StatusCode}: {res2?.Message}");
                    });

                //Delete ApplicationArea content
                SessionManager.Instance.WebClient.DeleteContent(id, (req, res) =>
                {
                    UnityEngine.Debug.Log(
                        $"ApplicationArea deleted with a result of {res?.StatusCode} {res?.Message}.");
                    // Only the content delete decides the outcome. Success needs both a non-null
                    // response and IsSuccess, and the message carries the status code and text,
                    // with blanks if the response is null.
                    onFinished?.Invoke(res != null && res.IsSuccess,
                        $"ApplicationArea delete returned {res?.StatusCode} {res?.Message}.");
                });

                // Delete FilterData
                SessionManager.Instance.WebClient.GetFilterDataForContent(id, (req, res) =>
                {
                    // Filter and info panel entries are found by content id and deleted one by
                    // one; this lookup runs alongside the content delete above.
                    if (res.IsSuccess)
                    {
                        // The response lists the filter data items linked to this content id. Each
                        // item's id string is parsed to a Guid before its delete is sent.
                        var result = JsonConvert.DeserializeObject<Dorvorio.Shared.Models.API.Content.GetFilterDataForContentModel>(res.DataAsText);
                        var filterData = result.result;
                        foreach (var data in filterData)
                        {
                            var filterId = Guid.Parse(data.id);
                            // One delete is sent per item with no counting or aggregation, so
                            // these results never reach onFinished and are only logged.
                            SessionManager.Instance.WebClient.DeleteCosmosItem(filterId, Dorvorio.Shared.Models.Internal.ContentTypeConstants.FilterData,
                                Dorvorio.Shared.Models.Internal.FileNameConstants.FilterDataFileName, 
                                (req2, res2) =>
                                    {
                                        UnityEngine.Debug.Log($"ApplicationArea FilterData Cosmos Item deleted with a result of " +
                                                     $"{res2?.StatusCode}: {res2?.Message}");
                                    });
                        }
                    }
                });
                
                // Delete infoPanel
                SessionManager.Instance.WebClient.GetInfoPanelDataForContent(id, (req, res) =>
                {
                    // Works the same way as the filter data branch, but for info panel items. A
                    // failed lookup skips these deletes without logging anything.
                    if (res.IsSuccess)
                    {
                        var result = JsonConvert.DeserializeObject<Dorvorio.Shared.Models.API.Content.GetInfoPanelFromCosmosModel>(res.DataAsText);
                        var infoPanelData = result.result;
                        foreach (var data in infoPanelData)
                        {
                            var infoPanelId = Guid.Parse(data.id);
                            SessionManager.Instance.WebClient.DeleteCosmosItem(infoPanelId, Dorvorio.Shared.Models.Internal.ContentTypeConstants.InfoPanel,
                                Dorvorio.Shared.Models.Internal.FileNameConstants.InfoPanelDataFileName, 
                                (req2, res2) =>
                                    {
                                        UnityEngine.Debug.Log($"ApplicationArea InfoPanel Cosmos Item deleted with a result of " +
                                                     $"{res2?.StatusCode}: {res2?.Message}");
                                    });
                        }
                    }
                });
            }
    }
}
