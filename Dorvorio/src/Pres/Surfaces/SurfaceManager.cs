/*
 * Keeps the in-memory registry of surfaces and drives the web-client calls that turn raw grid
 * files into images, metadata, hillshades and contours, and that save, reload and delete surfaces
 * in the cloud. Raw bytes are read by RemoveMetadataFromXyzFile or LoadZmapPlusSurface and sent to
 * GetSurfaceMetaImageFile, whose result lands in SurfaceCloudServices. AddSurface or UpdateSurface
 * then calls SaveSurfaceToCloud, which uses that entry to build textures into
 * SurfaceTexturesFromCloud before it saves the surface and uploads the bytes held in
 * SurfaceRawData. The server answers with Base64 zip archives, which the Extract helpers unpack.
 * Successful loads become SurfaceObject2D entries keyed by ContentId, and OnSurfaceUpdated reports
 * changes to the visible list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BestHTTP;
using EGIS.ShapeFileLib;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Search;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.ViewModes;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Startup;
using Dorvorio.Surfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// Every web call here is asynchronous, so results reach callers only through the callbacks
    /// passed in, and the shared collections change from inside those callbacks.
    /// </summary>
    public class SurfaceManager : ISurfaceManager
    {
        /// <summary>
        /// Parses surfaces from JSON text or files. It is used both for local files and for the
        /// Cosmos items returned by GetListCosmosItems.
        /// </summary>
        private readonly ISurfaceIo _ioSurface2D;
        /// <summary>
        /// The bound on re-sends of a failed CreateOrUpdateSurface request; see the trace in
        /// SaveSurfaceToCloud for how it yields at most six re-sends.
        /// </summary>
        private const int MaxRetries = 5;
        /// <summary>
        /// Counts re-sends per HTTPRequest instance. The same request object is sent again on
        /// retry, so its entry keeps growing across attempts.
        /// </summary>
        private readonly Dictionary<HTTPRequest, int> _retryRequests = new Dictionary<HTTPRequest, int>();

        public List<ISurface> _surfaces { get; set; }

        /// <summary>
        /// Texture and metadata cache with one entry per ContentId. Each writer here updates an
        /// existing entry in place or adds a new one, so lookups by ContentId find a single entry.
        /// </summary>
        public List<SurfaceMetaTextureFromCloud> SurfaceTexturesFromCloud { get; set; }
        
        /// <summary>
        /// Results of GetSurfaceMetaImageFile and LoadZmapPlusSurface. Entries are appended without
        /// a duplicate check, and lookups use FirstOrDefault, so the earliest entry for a ContentId
        /// wins.
        /// </summary>
        private List<SurfaceCloudServices> SurfaceCloudServices { get; set; }
        
        /// <summary>
        /// Dictionary of all currently loaded surface objects
        /// </summary>
        public Dictionary<Guid, SurfaceObject2D> SurfaceObjectCollection { get; set; }
        /// <summary>
        /// Raw file bytes keyed by ContentId. SaveSurfaceToCloud reads this with the indexer, so an
        /// entry must exist before a save succeeds, or a KeyNotFoundException is thrown inside the
        /// save callback.
        /// </summary>
        public Dictionary<Guid, byte[]> SurfaceRawData { get; set; }
        /// <summary>
        /// Raised with the affected ContentIds when the active surface list gains or loses a
        /// surface. UpdateSurface raises it only when it appends.
        /// </summary>
        public Action<Guid[]> OnSurfaceUpdated { get; set; }


        /// <summary>
        /// Creates empty collections so that every lookup can run before any surface is loaded.
        /// </summary>
        public SurfaceManager()
        {
            _ioSurface2D = new SurfaceIoJson();
            _surfaces = new List<ISurface>();
            SurfaceTexturesFromCloud = new List<SurfaceMetaTextureFromCloud>();
            SurfaceCloudServices = new List<SurfaceCloudServices>();
            SurfaceObjectCollection = new Dictionary<Guid, SurfaceObject2D>();
            SurfaceRawData = new Dictionary<Guid, byte[]>();
        }

        /// <summary>
        /// Parses one surface file and appends it to the list. Parse errors are logged and then
        /// rethrown, so the list is unchanged on failure.
        /// </summary>
        public void LoadSurfaceFromFile(string source)
        {
            try
            {
                var surface2DList = _ioSurface2D.LoadFromFile(source);
                _surfaces.Add(surface2DList);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Saves the surface first and registers it locally only after the cloud save reports
        /// success. On failure the callback gets false and no local state changes.
        /// </summary>
        public void AddSurface(ISurface newSurface2D, OnSaveToCloudFinishedDelegate callback)
        {
            
            // SaveSurfaceToCloud fills SurfaceTexturesFromCloud for this ContentId before it
            // reports success, so the lookup below normally finds the textures just built.
            SaveSurfaceToCloud(newSurface2D, (feature, success) =>
                {
                    if (success)
                    {
                        // The entry found here supplies the heightmap and hillshade textures that
                        // are copied onto the new SurfaceClient.
                        var oldSurface =
                            SurfaceTexturesFromCloud.FirstOrDefault(item => item.ContentId.Equals(newSurface2D.ContentId));
                        
                        if (newSurface2D != null)
                        {
                            var surfaceClient = new SurfaceClient(newSurface2D);
                            // Without a cached entry, the SurfaceClient is registered with no
                            // textures set.
                            if (oldSurface != null)
                            {
                                surfaceClient.SetHeightmapTexture(oldSurface.GetHeightMapTexture());
                                surfaceClient.SetHillshadeTexture(oldSurface.GetHillShadeTexture());
                            }
                            // Registration in SurfaceObjectCollection comes before the list
                            // append. An existing entry for the same ContentId is kept, and the
                            // new render object is discarded.
                            AddToSurfaceLoader(surfaceClient);
                            _surfaces.Add(surfaceClient);
                            callback?.Invoke(feature, true);

                        }
                        else
                        {
                            Debug.LogError("Surface Mapobject not found");
                            callback?.Invoke(feature, false);
                        }

                    }
                    else
                    {
                        Debug.LogError("Failed to save surface to cloud");
                        callback?.Invoke(feature, false);
                    }
                }
            );
        }

        /// <summary>
        /// Replaces the surface with matching idToReplace in place, keeping its list position, or
        /// appends it when absent, and then saves to the cloud in either case.
        /// </summary>
        public void UpdateSurface(Guid idToReplace, ISurface newSurface2D, OnSaveToCloudFinishedDelegate callback)
        {
            // assumes items are either created or updated

            var oldSurface = _surfaces.FirstOrDefault(x => x.ContentId.Equals(idToReplace));
            // Only the first match is replaced. If duplicates exist, later ones stay in the list.
            if (oldSurface != null)
            {
                var indexOfOldSurface = _surfaces.IndexOf(oldSurface);
                _surfaces[indexOfOldSurface] = newSurface2D;
            }
            else
            {
                // A new surface is appended, and listeners hear of it at once, before the cloud
                // save finishes. An in-place replacement raises no event here.
                _surfaces.Add(newSurface2D);
                if (newSurface2D != null)
                {
                    OnSurfaceUpdated?.Invoke(new Guid[] {newSurface2D.ContentId});
                }
            }

            // This runs even when newSurface2D is null and was stored in the list.
            SaveSurfaceToCloud(newSurface2D, callback);
        }

        /// <summary>
        /// Wraps a SurfaceClient in a SurfaceObject2D and stores it by ContentId. Init runs before
        /// the key check, so a duplicate ContentId still builds and initializes an object that is
        /// then dropped.
        /// </summary>
        private void AddToSurfaceLoader(SurfaceClient surface)
        {
            var newMapObject = new SurfaceObject2D();
            newMapObject.Init(surface);
            // The first registration for a ContentId wins, and later ones leave the stored object
            // and its settings untouched.
            if (!SurfaceObjectCollection.ContainsKey(surface.ContentId))
            {
                SurfaceObjectCollection.Add(surface.ContentId, newMapObject);
            }
        }

        /// <summary>
        /// Shows or hides a surface that already has a SurfaceObject2D by adding its SurfaceClient
        /// to, or removing it from, the active list. Ids without a render object are ignored.
        /// </summary>
        public void UpdateSurfacesListWithMapobject(Guid contentId, bool visible )
        {
            var surfaceContent = GetSurface(contentId)?.SurfaceClient;
            if (surfaceContent == null)
            {
                return;
            }
            if (visible)
            {
                // Reference containment: a different ISurface with the same ContentId does not
                // count, so both could end up in the list.
                if (!_surfaces.Contains(surfaceContent))
                {
                    _surfaces.Add(surfaceContent);
                    OnSurfaceUpdated?.Invoke(new Guid[] {contentId});
                }
            }
            else
            {
                if (_surfaces.Count > 0)
                {
                    // Only the first surface with the matching ContentId is removed.
                    foreach (var surface in _surfaces)
                    {
                        if (surface.ContentId.Equals(surfaceContent.ContentId))
                        {
                            // Removing inside the foreach is allowed here only because the method
                            // returns right after. Continuing the loop would make the enumerator
                            // throw InvalidOperationException.
                            _surfaces.Remove(surface);
                            var guids = new Guid[1];
                            // The event reports the surface that is now first in the list. When
                            // the list became empty, the single array element is left at its
                            // default value.
                            if (_surfaces.Count > 0)
                            {
                                guids = new Guid[]{_surfaces[0].ContentId};
                            }

                            OnSurfaceUpdated?.Invoke(guids);
                            // Returning here also ends the enumeration over the list just
                            // modified.
                            return;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds a snapshot holding one SurfacePopupUserSettingData per loaded SurfaceObject2D, in
        /// dictionary enumeration order. With no loaded surfaces the Settings list is empty, not
        /// null.
        /// </summary>
        public SurfaceSettingsPresentation GetCurrentSurfaceSetting()
        {
            var surfaceSettings = new SurfaceSettingsPresentation();
            surfaceSettings.Settings = new List<SurfacePopupUserSettingData>();

            foreach (var surface2D in SurfaceObjectCollection.Values)
            {
                surfaceSettings.Settings.Add(new SurfacePopupUserSettingData(surface2D.SurfacePopupUserSettings));
            }

            return surfaceSettings;
        }

        /// <summary>
        /// Applies each setting to the render object whose ContentId it names. A null Settings list
        /// is a no-op.
        /// </summary>
        public void SetSurfaceSettings(SurfaceSettingsPresentation settings)
        {
            if (settings.Settings == null)
            {
                return;
            }

            // Settings for surfaces that are not loaded are silently skipped, so applying stale
            // presets never throws on a missing key.
            foreach (var surfacePopupUserSetting in
                settings.Settings.Where(surfacePopupUserSetting =>
                    SurfaceObjectCollection.ContainsKey(surfacePopupUserSetting.SurfaceContentId)))
            {
                SurfaceObjectCollection[surfacePopupUserSetting.SurfaceContentId].UpdateSurfaceSettings(surfacePopupUserSetting);
            }
        }

        /// <summary>
        /// Request metaDate from nodeJs endpoint over api
        /// </summary>
        /// <param name="surfaceContentId"></param>
        /// <param name="rawXyzFileByte"></param>
        /// <param name="fileName"></param>
        /// <param name="utmZone"></param>
        /// <param name="isSouthernHemisphere"></param>
        /// <param name="datum"></param>
        /// <param name="callback"></param>
        public void GetSurfaceMetaImageFile(Guid surfaceContentId, byte[] rawXyzFileByte, string fileName, int utmZone, bool isSouthernHemisphere, string datum, OnGettingOriginalImgFinishedDelegate callback)
        {
            // Starts as an empty result, and each branch below replaces it before the callback
            // runs, so the callback always receives a new SurfaceOriginalPng.
            SurfaceCloudServices surfacePngTiff = new SurfaceOriginalPng();
            // Only rawXyzFileByte, fileName and datum reach the server in this call.
            SessionManager.Instance.WebClient.SurfaceTiffPngFromGdalZip(rawXyzFileByte, fileName,datum,
                (req, res) =>
                {
                    
                    if (res != null && res.IsSuccess)
                    {
                        // The response body is JSON whose "result" field holds a Base64 zip
                        // archive. Decoding gives the zip bytes, and ExtractFilesFromZip returns
                        // its first entry as UTF-8 JSON text.
                        var convertZipToByte = Convert.FromBase64String(JsonConvert.DeserializeObject<Dictionary<string, string>>(res.DataAsText)["result"]);//Newtonsoft
                        // The unpacked JSON holds either an "Error" key or the keys "MetaData",
                        // "OriginalPngImage" and "CorrectDepthValue" read below.
                        var resultsData = JsonConvert.DeserializeObject<Dictionary<string, object>>(ExtractFilesFromZip(convertZipToByte));

                        // A server-side conversion error is reported as a failed result carrying
                        // the error text, and nothing is stored in SurfaceCloudServices.
                        if (resultsData.TryGetValue("Error", out var data))
                        {
                            surfacePngTiff = new SurfaceOriginalPng(data.ToString(), Guid.Empty);
                            callback.Invoke(surfacePngTiff, false);
                            return;
                        }
                        var meta = JsonConvert.DeserializeObject<GdalMetaData>(resultsData["MetaData"].ToString());
                        var originPngImage = resultsData["OriginalPngImage"].ToString();
                        Convert.FromBase64String(originPngImage);
                        // On success the result is stored under surfaceContentId, so that
                        // GetSurfaceTextureFromCloud can later find it when this surface is saved.
                        surfacePngTiff = new SurfaceOriginalPng( resultsData["CorrectDepthValue"].ToString(), meta, originPngImage);
                        surfacePngTiff.ContentId = surfaceContentId;
                        SurfaceCloudServices.Add(surfacePngTiff);
                        callback.Invoke(surfacePngTiff, true);
                        return;
                    }
                    // Builds the user-facing message for a failed request. A null response leaves
                    // it empty.
                    string errorMessage = "";
                    // This exact body text is mapped to a readable size-limit message instead of
                    // being passed through.
                    if (res != null && res.DataAsText.ToString().Equals("The page was not displayed because the request entity is too large."))
                    {
                        errorMessage = "File size exceeds limits (max 100mb)";
                    }
                    else if (res != null && res.DataAsText.ToString().Length < 300)
                    {
                        // Only short bodies are shown to the user. For example, a 120-character
                        // body becomes the message, while a 500-character one leaves it empty.
                        errorMessage = res.DataAsText.ToString();
                    }

                    surfacePngTiff = new SurfaceOriginalPng(errorMessage, Guid.Empty);
                    callback.Invoke(surfacePngTiff, false);
                }  );
            
        }
        
        /// <summary>
        /// Returns the bytes that are sent for conversion. For ".xyz" files, comment lines are
        /// dropped. Any other extension, including ".XYZ" since the comparison is case-sensitive,
        /// is returned byte for byte.
        /// </summary>
        public byte[] RemoveMetadataFromXyzFile(string filePath)
        {
            // Path.GetExtension includes the dot, so "grid.xyz" matches and "grid.xyz.bak" does
            // not.
            if (Path.GetExtension(filePath) == ".xyz")
            {
                var newSurfacePoints = new StringBuilder();
                using (var reader = new StreamReader(filePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Lines starting with "#" are dropped. For example, "# zone 31" is
                        // removed, while "1.0 2.0 3.0" is kept.
                        if (!line.StartsWith("#"))
                        {
                            newSurfacePoints.AppendLine(line);
                        }
                    }
                }

                // Lines are rejoined with Environment.NewLine by AppendLine, so the original line
                // endings are not preserved, and the text is encoded with Encoding.Default.
                return Encoding.Default.GetBytes(newSurfacePoints.ToString());
            }
            else
            {
                // The whole file is read into memory; FileShare.Read lets other readers keep the
                // file open.
                var binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                var readDataAmount = binaryReader.BaseStream.Length;
                // ReadBytes takes an int count, so files over int.MaxValue bytes are rejected
                // instead of being truncated by the cast.
                if (readDataAmount > int.MaxValue)
                {
                    throw new InvalidOperationException("Stream is too large.");
                }
                var bytes = binaryReader.ReadBytes((int) readDataAmount);
                binaryReader.Close();
                return bytes;
            }
        }
        
        /// <summary>
        /// Recomputes the hillshade for a surface that has a cached texture entry. Without an entry
        /// nothing is sent and onLoaded is not called.
        /// </summary>
        public void GetSurfaceHillShadeFromCloud(SurfaceClient surface2D, Action<Texture2D, Guid, bool> onLoaded)
        {
            var surfaceMeta =
                SurfaceTexturesFromCloud.FirstOrDefault(item => item.ContentId.Equals(surface2D.ContentId));
            if (surfaceMeta != null)
            {
                var imageData = new byte[0];
                // The original image is preferred. The heightmap is the fallback source, with the
                // error logged.
                if (surfaceMeta.OriginalSurfaceImage == null)
                {
                    imageData = Convert.FromBase64String(surfaceMeta.HeightMap); //If no original image then use heightmap data
                    Debug.LogError("GetSurfaceHillShadeEndpoint: Original surface missing in the surface meta data. Using HeightMap instead");
                }
                else
                {
                    imageData = Convert.FromBase64String(surfaceMeta.OriginalSurfaceImage);
                }
                // The server uses the surface's hillshade settings and datum. The result replaces
                // the cached HillShade string, so later GetHillShadeTexture calls return the new
                // shading.
                SessionManager.Instance.WebClient.SurfaceHillShadeFromGdalZip(imageData, surface2D,surface2D.GeodeticDatum,
                    (request,response) =>
                    {
                        if (response.IsSuccess)
                        {
                            var convertZipToByte = Convert.FromBase64String(JsonConvert.DeserializeObject<Dictionary<string, string>>(response.DataAsText)["result"]);
                                                    var resultsData = JsonConvert.DeserializeObject<Dictionary<string, object>>(ExtractFilesFromZip(convertZipToByte));
                            // The zip's first entry is JSON whose "HillShading" value is the
                            // Base64 image stored below.
                            var hillShade = resultsData["HillShading"].ToString();
                            surfaceMeta.HillShade = hillShade;
                            onLoaded?.Invoke(surfaceMeta.GetHillShadeTexture(), surface2D.ContentId, true);
                            return;
                            
                        }
                        onLoaded?.Invoke(null, surface2D.ContentId, false);
                        Debug.LogError($"Surface HillShade could not be loaded from cloud. Error: &scale={surface2D.GetHillshadeSettings().Scale}&azimuth={surface2D.GetHillshadeSettings().Azimuth}&altitude={surface2D.GetHillshadeSettings().Altitude}" +response.FormatMessage());
                    });
            }
        }

        /// <summary>
        /// Loads several stored surfaces by ContentId in one request. onLoaded runs once per parsed
        /// surface, or once with null and false when the request fails.
        /// </summary>
        public void GetSurfaceRawFromCloud(List<Guid> contentIds, Action<ISurface, bool> onLoaded)
        {
            SessionManager.Instance.WebClient.GetListCosmosItems(contentIds,
                (request, response) =>
                {
                    if (response != null && response.IsSuccess)
                    {
                        var cosmosItems = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                        if (cosmosItems != null)
                        {
                            var result = JsonConvert.DeserializeObject<JObject[]>(cosmosItems.result.ToString());
                            foreach (var cosmosItem in result)
                            {
                                //Add to surface files
                                var surface2D = _ioSurface2D.LoadFromText(cosmosItem.ToString());
                                // Surfaces already in the list by ContentId are not added again,
                                // but onLoaded still fires for them.
                                if (!_surfaces.Exists(item => item.ContentId.Equals(surface2D.ContentId)))
                                {
                                    _surfaces.Add(surface2D);
                                }

                                // A successful response whose parsed items are null makes no
                                // onLoaded call.
                                if (surface2D != null)
                                {
                                    onLoaded.Invoke(surface2D, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError($"GetCosmosSurface failed. " + response.FormatMessage());
                        onLoaded.Invoke(null, false);
                    }
                });
        }

        // This is currently used to once surface has been saved to the cloud
        public void GetSurfaceRawFromCloud(Guid id, Action<HTTPRequest, HTTPResponse> onLoaded)
        {
            // Receives the heightmap and hillshade once the metadata file arrives.
            // SurfaceLoadedSucessFully, attached in the response callback, turns them into a
            // registered SurfaceObject2D.
            Action<Texture2D, Texture2D, bool, Guid> loadSurfaceImage = null;
            SessionManager.Instance.WebClient.GetListCosmosItems(new List<Guid>() {id},
                (request, response) =>
                {
                    // The handler is attached inside the response callback, so it is in place
                    // before any metadata callback below can invoke it.
                    loadSurfaceImage += SurfaceLoadedSucessFully;
                    if (response != null && response.IsSuccess)
                    {
                        var cosmosItems =
                            JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                        if (cosmosItems != null)
                        {
                            var result = JsonConvert.DeserializeObject<JObject[]>(cosmosItems.result.ToString());
                            foreach (var cosmosItem in result)
                            {
                                //Add to surface files
                                var surface2D = _ioSurface2D.LoadFromText(cosmosItem.ToString());
                                if (!_surfaces.Exists(item => item.ContentId.Equals(surface2D.ContentId)))
                                {
                                    _surfaces.Add(surface2D);
                                }

                                // For each item, a second chain fetches a download URL and then
                                // the metadata file content for this ContentId.
                                GetSurfaceMetaFileFromCloud(surface2D.ContentId, FileNameConstants.SurfaceMetadataFileName,
                                    (surfaceMetadata, success) =>
                                    {
                                        if (success)
                                        {
                                            var convertSurfaceToSurfaceMeta =
                                                JsonConvert.DeserializeObject<SurfaceMetaTextureFromCloud>(
                                                    surfaceMetadata);
                                            // Update in place keeps one cache entry per ContentId.
                                            // The OriginalSurfaceImage of an existing entry is
                                            // left as it was, and a new entry is added whole.
                                            if (SurfaceTexturesFromCloud.Any(item => item.ContentId.Equals(surface2D.ContentId)))
                                            {
                                                var currentMetaTexture = SurfaceTexturesFromCloud.FirstOrDefault(item =>
                                                    item.ContentId.Equals(surface2D.ContentId));
                                                if (currentMetaTexture != null)
                                                {
                                                    currentMetaTexture.Metadata =
                                                        convertSurfaceToSurfaceMeta.Metadata;
                                                    currentMetaTexture.HeightMap =
                                                        convertSurfaceToSurfaceMeta.HeightMap;
                                                    currentMetaTexture.HillShade =
                                                        convertSurfaceToSurfaceMeta.HillShade;
                                                    
                                                }

                                            }
                                            else
                                            {
                                                SurfaceTexturesFromCloud.Add(convertSurfaceToSurfaceMeta);
                                            }

                                            // The textures passed on come from the freshly parsed
                                            // metadata, not from the cached entry. onLoaded then
                                            // gets the original list request and response, once
                                            // per item.
                                            loadSurfaceImage?.Invoke(convertSurfaceToSurfaceMeta.GetHeightMapTexture(), convertSurfaceToSurfaceMeta.GetHillShadeTexture(), true, surface2D.ContentId);
                                            onLoaded?.Invoke(request, response);
                                            return;
                                        }

                                        Debug.LogError($"Surface Meta was not saved with error message: {response.FormatMessage()}");

                                    });
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError($"GetCosmosSurface failed. " + response.FormatMessage());
                    }
                });
        }

        /// <summary>
        /// Fetches the text at url and passes it on. A failed or missing response gives onLoaded
        /// null and false.
        /// </summary>
        private void GetSurfaceMetaDataFromUrl(string url, Action<string, bool> onLoaded)
        {
            //Call get content API  
            SessionManager.Instance.WebClient.GetContentFromUrl(url,
                (req, res) =>
                {
                    
                    if (res != null && res.IsSuccess)
                    {
                        onLoaded?.Invoke(res.DataAsText, true);
                        return;
                    }
                    Debug.LogError(res.FormatMessage());
                    onLoaded?.Invoke(null, false);
                });
        }
        
        /// <summary>
        /// Resolves a download URL for fileName under fileId and then fetches its content through
        /// GetSurfaceMetaDataFromUrl.
        /// </summary>
        private void GetSurfaceMetaFileFromCloud(Guid fileId, string fileName, Action<string, bool> onLoaded)
        {
            //Call get content API  
            SessionManager.Instance.WebClient.GetDownloadUrl(fileId,fileName,
                (req, res) =>
                {
                    
                    if (res != null && res.IsSuccess)
                    {
                        //Get Url Result from res
                        var getResultFromApi = JsonConvert.DeserializeObject<GetResult>(res.DataAsText);
                        // The "result" field of the response holds the URL to fetch.
                        GetSurfaceMetaDataFromUrl(getResultFromApi.result.ToString(), onLoaded);
                        return;
                    }
                    // When the URL request fails, the error is only logged and onLoaded is not
                    // called.
                    Debug.LogError(res.FormatMessage());

                });
        }
        
        /// <summary>
        /// Gets contour lines at the given interval, first from the raw-data endpoint and then, on
        /// failure, from the cached image. A surface without a cached texture entry makes no
        /// request and gets no callback.
        /// </summary>
        public void GetSurfaceContoursFromCloud(SurfaceClient surfaceClient, int interval, Action<SurfaceContours> onLoaded)
        {
            var surfaceMeta =
                SurfaceTexturesFromCloud.FirstOrDefault(item => item.ContentId.Equals(surfaceClient.ContentId));
            var contourShape = new SurfaceContours();
            if (surfaceMeta != null)
            {
                // The raw-data endpoint is tried first. Both a failed response and a null "result"
                // fall through to GenerateContourFromPng, so onLoaded is called exactly once
                // either way.
                SessionManager.Instance.WebClient.ConvertSurfaceRawContoursZip(surfaceClient, interval, surfaceClient.GeodeticDatum,
                    (request, response) =>
                    {
                        if (response.IsSuccess)
                        {
                            var resultGeoLevel = JsonConvert
                                .DeserializeObject<Dictionary<string, string>>(response.DataAsText);
                            // The "result" value is a Base64 zip whose entries are the .shp, .shx
                            // and .dbf parts of a shapefile.
                            if (resultGeoLevel["result"] != null)
                            {
                                var convertGeoLevelZipToByte = Convert.FromBase64String(resultGeoLevel["result"]);
                                var shapeInByte = ExtractContoursFromZip(convertGeoLevelZipToByte);
                                contourShape = ExtractShapeFileFromZip(surfaceClient, shapeInByte);
                                Debug.Log("Surface Contours successfully loaded from cloud." + response.FormatMessage());
                                onLoaded?.Invoke(contourShape);
                                return;
                            }
                            else
                            {
                                // The cached image fallback is used, with the same choice of
                                // source as for the hillshade.
                                GenerateContourFromPng(surfaceClient, surfaceMeta, interval,onLoaded);
                            }
                        }
                        else
                        {
                            GenerateContourFromPng(surfaceClient, surfaceMeta, interval,onLoaded);
                        }
                    });
            }
        }

        /// <summary>
        /// Requests contours computed from the cached image, from the original image if present or
        /// else the heightmap, and passes either the parsed contours or null to onloaded.
        /// </summary>
        private void GenerateContourFromPng(SurfaceClient surfaceClient,SurfaceMetaTextureFromCloud surfaceMeta, int interval, Action<SurfaceContours> onloaded)
        {
            var contourShape = new SurfaceContours();
            var imageData = new byte[0];
            // The log message names the hillshade endpoint, but this branch belongs to contour
            // generation.
            if (surfaceMeta.OriginalSurfaceImage == null)
            {
                imageData = Convert.FromBase64String(surfaceMeta.HeightMap); //If no original image then use heightmap data
                Debug.LogError("GetSurfaceHillShadeEndpoint: Original surface missing in the surface meta data. Using HeightMap instead");
            }
            else
            {
                imageData = Convert.FromBase64String(surfaceMeta.OriginalSurfaceImage);
            }

            // Interval and datum are passed along, so the server produces contours in the same
            // datum that ExtractShapeFileFromZip expects when converting points.
            SessionManager.Instance.WebClient.ConvertSurfacePngContoursZip(imageData, surfaceClient, interval,surfaceClient.GeodeticDatum,
                (requestPng, responsePng) =>
                {
                    if (responsePng.IsSuccess)
                    {
                        var resultGeoLevelPng =
                            JsonConvert.DeserializeObject<Dictionary<string, string>>(responsePng.DataAsText);
                        var convertGeoLevelZipToBytePng = Convert.FromBase64String(resultGeoLevelPng["result"]);
                        var shapeInBytePng = ExtractContoursFromZip(convertGeoLevelZipToBytePng);
                        contourShape = ExtractShapeFileFromZip(surfaceClient, shapeInBytePng);
                    }
                    else
                    {
                        // A failed request yields null, so callers must handle a null
                        // SurfaceContours.
                        contourShape = null;
                        Debug.LogError(
                            $"Surface Contours could not be loaded from cloud. Error: {responsePng.FormatMessage()}");
                    }
                    onloaded?.Invoke(contourShape);
                });
        }
        
        /// <summary>
        /// Turns shapefile parts keyed by extension into contours in world coordinates. The parts
        /// are written to temporary files because ShapeFile reads from a path, and the files are
        /// deleted once parsing is done.
        /// </summary>
        private SurfaceContours ExtractShapeFileFromZip(SurfaceClient surfaceClient, Dictionary<string, byte[]> shapeZip)
        {
            // Missing "shp", "shx" or "dbf" keys throw KeyNotFoundException before any file is
            // written.
            var shp = shapeZip["shp"]; // Shape file data
            var shx = shapeZip["shx"]; // Shape index file data
            var dbf = shapeZip["dbf"]; // Shape attribute file data

            // The files go under the app's persistent data folder. CreateDirectory does nothing if
            // the folder already exists.
            var contourFolder = "/contours";
            Directory.CreateDirectory(Application.persistentDataPath + contourFolder);
            var contourPath = Application.persistentDataPath + contourFolder;

            var surfaceContoursPath = System.IO.Path.Combine(contourPath, "surfaceContours.shp");
            var surfaceContoursPathShx = System.IO.Path.Combine(contourPath, "surfaceContours.shx");
            var surfaceContoursPathDbf = System.IO.Path.Combine(contourPath, "surfaceContours.dbf");
            
            // Fixed file names mean each call overwrites the previous call's temporary files.
            File.WriteAllBytes(surfaceContoursPath, shp);
            File.WriteAllBytes(surfaceContoursPathShx, shx);
            File.WriteAllBytes(surfaceContoursPathDbf, dbf);

            // ShapeFile opens the .shp path and finds the .shx and .dbf beside it by the shared
            // base name.
            var shapeFile = new ShapeFile(surfaceContoursPath);

            var contourShape = new SurfaceContours();
            // The converter is built for ED50 and is used only in the ED50 branch below.
            LatLngUTMConverter convert = new LatLngUTMConverter("ED50"); // This is for EGIS (dotspatial casing)
            
            for (int shapeIndex = 0; shapeIndex < shapeFile.RecordCount; shapeIndex++)
            {
                var worldPositionsOfShape = new List<Vector3>();
                var shapeData = shapeFile.GetShapeData(shapeIndex);

                // Points are converted according to the surface's datum. Any other datum adds no
                // points, yet the contour is still added with its elevation and an empty point
                // list.
                switch (surfaceClient.GeodeticDatum)
                {
                    case "ED50":
                        foreach (var point in shapeData[0])
                        {
                            // ED50 points are UTM easting and northing in the surface's zone. The
                            // hemisphere passed is always "N", and the resulting latitude and
                            // longitude are then projected to map coordinates.
                            var utmToLatLongCoordinate = convert.convertUtmToLatLng(point.X, point.Y, surfaceClient.UtmZone, "N");
                            var utm = GeoConversions.LatLonToMercatorMapbox(new LatLonCoordinate(utmToLatLongCoordinate.Lat, utmToLatLongCoordinate.Lng));
                            worldPositionsOfShape.Add(new Vector3(utm.x, utm.y, utm.z));
                        }
                        break;
                    
                    case "WGS84":
                        foreach (var point in shapeData[0])
                        {
                            // WGS84 points are already geographic: X is longitude and Y is
                            // latitude, so they are swapped into the latitude-first coordinate.
                            var utm = GeoConversions.LatLonToMercatorMapbox(new LatLonCoordinate(point.Y, point.X));
                            worldPositionsOfShape.Add(new Vector3(utm.x, utm.y, utm.z));
                        }
                        break;
                    
                    // Only the first part, shapeData[0], of each record is read. Further parts of
                    // a multi-part line are ignored.
                    default:
                        break;
                }

                var valueFields = shapeFile.GetAttributeFieldValues(shapeIndex);
                var shapeFieldNames = shapeFile.GetAttributeFieldNames();

                // The contour elevation comes from the "ELEV" attribute. If that field is missing,
                // IndexOf returns -1 and the lookup below throws.
                var indexOfElevField = Array.IndexOf(shapeFieldNames, "ELEV");

                // Invariant culture makes "12.5" parse as 12.5 even on systems that use a comma as
                // the decimal separator.
                var value = float.Parse(valueFields[indexOfElevField],
                    System.Globalization.CultureInfo.InvariantCulture);

                // The point list is copied into a new List, so each Contour owns its points.
                contourShape.Contours.Add(new Contour(new List<Vector3>(worldPositionsOfShape), value));

            }

            // The file handles are released before the deletes below, which would otherwise fail
            // while the files are held open.
            shapeFile.Dispose();

            File.Delete(System.IO.Path.Combine(contourPath, "surfaceContours.shp"));
            File.Delete(System.IO.Path.Combine(contourPath, "surfaceContours.shx"));
            File.Delete(System.IO.Path.Combine(contourPath, "surfaceContours.dbf"));
            return contourShape;
        }
        
        /// <summary>
        /// Handler attached in GetSurfaceRawFromCloud. It wraps the listed surface with its
        /// textures in a SurfaceClient and registers it, and the bool argument is not read.
        /// </summary>
        private void SurfaceLoadedSucessFully(Texture2D heightMap, Texture2D hillShade, bool arg2, Guid id)
        {
            var newMapObject = _surfaces.FirstOrDefault(item => item.ContentId.Equals(id));

            if (newMapObject != null)
            {
                var surfaceClient = new SurfaceClient(newMapObject);
                surfaceClient.SetHeightmapTexture(heightMap);
                surfaceClient.SetHillshadeTexture(hillShade);
                AddToSurfaceLoader(surfaceClient);
                return;
            }
            Debug.LogError("Surface Mapobject not found");
        }

        /// <summary>
        /// Builds a GeoJSON Feature from the surface's multipolygon and properties, with a bounding
        /// box added from the same geometry.
        /// </summary>
        public Feature GetDrawingData(ISurface surface2D)
        {
            GeoJsonUtils.FindMidPointLatLonPosition(surface2D.GetMultiPolygon());
            var drawingModel = new Feature(surface2D.GetMultiPolygon(), surface2D.SurfaceProperty);
            GeoJsonUtils.CreateAndAddBoundingBox(drawingModel, drawingModel.Geometry);
            return drawingModel;
        }

        /// <summary>
        /// Converts <see cref="ISurface"/> to a <see cref="Feature"/> so it can be sent and saved at the API side
        /// </summary>
        /// <param name="surfaces">A list of surface model objects </param>
        /// <returns>Returns a list of features which is the GeoJson standard</returns>
        public List<Feature> GetDrawingData(List<ISurface> surfaces)
        {
            // One Feature per surface, in input order. An empty list gives an empty result.
            var drawings = new List<Feature>();
            drawings = surfaces.Select(GetDrawingData).ToList();

            return drawings;
        }

        /// <summary>
        /// First surface with this ContentId, or null with an error logged.
        /// </summary>
        public ISurface GetSurfaceById(Guid id)
        {
            var surface2D = _surfaces.FirstOrDefault(x => x.ContentId.Equals(id));

            if (surface2D != null)
            {
                return surface2D;
            }
            
            Debug.LogError("Surface Object is null in the surface manger");
            return null;
        }

        /// <summary>
        /// Returns the live list itself, so a caller's changes affect this manager's state
        /// directly.
        /// </summary>
        public IList<ISurface> GetAllSurface2Ds()
        {
            return _surfaces;
        }

        /// <summary>
        /// Save pipeline: build the textures from the pending conversion result, copy the image and
        /// metadata onto the surface, save it through CreateOrUpdateSurface, then upload the raw
        /// bytes from SurfaceRawData.
        /// </summary>
        private void SaveSurfaceToCloud(ISurface newSurface2D, OnSaveToCloudFinishedDelegate callback)
        {
            // The Feature is built before any request, so each callback path below can return it.
            var feature = GetDrawingData(newSurface2D);
            
            // When the texture step fails, the error is logged and callback gets false.
            GetSurfaceTextureFromCloud(newSurface2D, (meta, success) =>
            {
                // The texture step must succeed first, because the saved surface carries the
                // original image and metadata it produced.
                if (success)
                {
                    newSurface2D.OriginalImagePng = meta.OriginalSurfaceImage;
                    newSurface2D.Metadata = meta.Metadata;
                    
                    SessionManager.Instance.WebClient.CreateOrUpdateSurface(newSurface2D,
                        (request, response) =>
                        {
                            // Success here means the stored record exists, which the raw-file
                            // upload below depends on.
                            if (response.IsNonNullAndSuccess())
                            {
                                Debug.Log("Surface saved Successfully");
                                // Surface saved with success code, implying Cosmos raw file entry was created 
                                // i.e. go upload the raw file

                                var surfaceRawBuffer = SurfaceRawData[newSurface2D.ContentId];
                                // The raw bytes are zipped under the fixed raw-file name. The
                                // upload result is only logged.
                                SessionManager.Instance.WebClient.Upload(newSurface2D.ContentId,
                                    surfaceRawBuffer , FileNameConstants.SurfaceRawZipFileName,
                                    (rawDataReq, rawDataRes) =>
                                    {
                                        if (rawDataRes.IsSuccess)
                                        {
                                            Debug.Log($"Surface raw file saved Successfully with content id: {newSurface2D.ContentId}");
                                        }
                                        else
                                        {
                                            Debug.LogError($"Surface raw file was not saved with error message: {rawDataRes.FormatMessage()}");
                                        }
                                    });
                                // The callback reports success as soon as the upload has been
                                // started, without waiting for it to finish.
                                callback.Invoke(feature, true);
                            }
                            else
                            {
                                // Retry trace: the first failure stores 0 and re-sends, raising
                                // the count to 1. Failures with stored counts 1 through 5 re-send
                                // again, and the failure that finds 6 reports false. That is at
                                // most six re-sends after the first attempt.
                                if (_retryRequests.TryGetValue(request, out var retries))
                                {
                                    if (retries <= MaxRetries)
                                    {
                                        RetryRequest();
                                        return;
                                    }
                                }
                                else
                                {
                                    // The first failure of a request object starts its count.
                                    _retryRequests.Add(request, 0);
                                    RetryRequest();
                                    return;
                                }

                                callback?.Invoke(feature, false);
                                Debug.LogError($"SurfaceManager.SaveSurfaceApi failed. {response.FormatMessage()}");
                            }

                            void RetryRequest()
                            {
                                // Post-increment logs the count before this re-send, so the first
                                // retry logs 0, and the stored value becomes one higher.
                                var retryCount = _retryRequests[request]++;
                                Debug.LogError($"Failed uploading Surface: {newSurface2D.Name}. Retries: {retryCount}");
                                request.Send();
                            }
                        }
                    );
                }
                else
                {
                    Debug.LogError($"Surface heightmap and hillShade was not received with error message");
                    callback?.Invoke(feature, false);
                }
            });
        }
        
        /// <summary>
        /// Only entries stored as SurfaceOriginalPng produce textures. For any other entry, or
        /// none, callBack gets false at once.
        /// </summary>
        private void GetSurfaceTextureFromCloud(ISurface newSurface2D, OnGettingMetaDataFinishedDelegate callBack)
            {
                // Finds the pending conversion result for this ContentId. Only a
                // SurfaceOriginalPng can produce textures.
                var surface = SurfaceCloudServices.FirstOrDefault(item => item.ContentId.Equals(newSurface2D.ContentId));
                // This early callback covers both a missing entry and an entry of another type.
                // The checks below then skip all work, so the callback fires once.
                if (surface is not SurfaceOriginalPng) callBack.Invoke(null, false);

                if (surface != null)
                {
                    if (surface is SurfaceOriginalPng newSurfacePng)
                    {
                       // The stored image is Base64 and is sent to the server as raw bytes.
                       var convertSurfaceToByte = Convert.FromBase64String(newSurfacePng.OriginalPngImage);
                       var surfaceMetaTextureFromCloud = new SurfaceMetaTextureFromCloud(newSurface2D.ContentId);
                       //checks if WorldFile.GeodeticDatum is WGS84 then convert to tin data to png height and hillshade.
                       if (newSurface2D.GeodeticDatum.Equals("WGS84"))
                       {
                           // WGS84 path: the original image itself serves as the heightmap, so
                           // only a hillshade is requested.
                           SessionManager.Instance.WebClient.SurfaceHillShadeFromGdalZip(convertSurfaceToByte,new SurfaceClient(newSurface2D), newSurface2D.GeodeticDatum,
                               (request,response) =>
                               {
                                   if (response.IsSuccess)
                                   {
                                       var convertZipToByte = Convert.FromBase64String(JsonConvert.DeserializeObject<Dictionary<string, string>>(response.DataAsText)["result"]);                                                           
                                       var resultsData = JsonConvert.DeserializeObject<Dictionary<string, object>>(ExtractFilesFromZip(convertZipToByte));
                                       // This endpoint names its result "HillShading", while the
                                       // non-WGS84 endpoint below uses "HeightMap" and
                                       // "HillShade".
                                       var hillShade = resultsData["HillShading"].ToString();
                                       //Saves to png and hillShade into default Surface
                                       surfaceMetaTextureFromCloud.Metadata =  newSurfacePng.Metadata;
                                       surfaceMetaTextureFromCloud.OriginalSurfaceImage = newSurfacePng.OriginalPngImage;
                                       // The heightmap is the original PNG unchanged, so both
                                       // cached images hold the same data.
                                       surfaceMetaTextureFromCloud.HeightMap = newSurfacePng.OriginalPngImage;
                                       surfaceMetaTextureFromCloud.HillShade = hillShade;
                                       // Clear and set up the saved surfaceMetaTextureFromCloud data
                                       if (SurfaceTexturesFromCloud.Any(item => item.ContentId.Equals(newSurface2D.ContentId)))
                                       {
                                           // An existing cache entry gets only Metadata, HeightMap
                                           // and HillShade copied; its OriginalSurfaceImage stays
                                           // as it was.
                                           var currentSurfaceMeta = SurfaceTexturesFromCloud.FirstOrDefault(item => item.ContentId.Equals(newSurface2D.ContentId));
                                           if (currentSurfaceMeta != null)
                                           {
                                               currentSurfaceMeta.Metadata = surfaceMetaTextureFromCloud.Metadata;
                                               currentSurfaceMeta.HeightMap = surfaceMetaTextureFromCloud.HeightMap;
                                               currentSurfaceMeta.HillShade = surfaceMetaTextureFromCloud.HillShade;
                                           }
                                       }
                                       else
                                       {
                                           SurfaceTexturesFromCloud.Add(surfaceMetaTextureFromCloud);
                                       }
                                       
                                       Debug.Log("Surface heightmap and hillShade received Successfully");
                                       callBack.Invoke(surfaceMetaTextureFromCloud, true);
                                       return;
                                   }
                                   callBack.Invoke(surfaceMetaTextureFromCloud, false);
                                   Debug.LogError("Surface heightmap and hillShade was not received with error message: " + response.FormatMessage());

                               });
                           
                       }
                       else
                       {
                           // Other datums: the server returns both a computed heightmap and a
                           // hillshade.
                           SessionManager.Instance.WebClient.SurfaceHeightMapHillShadeFromGdalZip(convertSurfaceToByte,newSurface2D,
                               (request,response) =>
                               {
                                   if (response.IsSuccess)
                                   {
                                       var convertZipToByte = Convert.FromBase64String(JsonConvert.DeserializeObject<Dictionary<string, string>>(response.DataAsText)["result"]);
                                       var resultsData = JsonConvert.DeserializeObject<Dictionary<string, object>>(ExtractFilesFromZip(convertZipToByte));
                                       // The zip's first entry is JSON with "HeightMap" and
                                       // "HillShade" as Base64 images.
                                       var heightMapCloud = resultsData["HeightMap"].ToString();
                                       var hillShade = resultsData["HillShade"].ToString();
                                       //Saves to png and hillShade into default Surface
                                       surfaceMetaTextureFromCloud.Metadata =  newSurfacePng.Metadata;
                                       surfaceMetaTextureFromCloud.OriginalSurfaceImage = newSurfacePng.OriginalPngImage;
                                       surfaceMetaTextureFromCloud.HeightMap = heightMapCloud;
                                       surfaceMetaTextureFromCloud.HillShade = hillShade;
                                       // Clear and set up the saved surfaceMetaTextureFromCloud data
                                       if (SurfaceTexturesFromCloud.Any(item => item.ContentId.Equals(newSurface2D.ContentId)))
                                       {
                                           var currentSurfaceMeta = SurfaceTexturesFromCloud.FirstOrDefault(item => item.ContentId.Equals(newSurface2D.ContentId));
                                           if (currentSurfaceMeta != null)
                                           {
                                               currentSurfaceMeta.Metadata = surfaceMetaTextureFromCloud.Metadata;
                                               currentSurfaceMeta.HeightMap = surfaceMetaTextureFromCloud.HeightMap;
                                               currentSurfaceMeta.HillShade = surfaceMetaTextureFromCloud.HillShade;
                                           }
                                       }
                                       else
                                       {
                                           SurfaceTexturesFromCloud.Add(surfaceMetaTextureFromCloud);
                                       }
                                       
                                       Debug.Log("Surface heightmap and hillShade received Successfully");
                                       callBack.Invoke(surfaceMetaTextureFromCloud, true);
                                       return;
                                   }
                                   // On failure the callback still gets the new object, partly
                                   // filled with only its ContentId.
                                   callBack.Invoke(surfaceMetaTextureFromCloud, false);
                                   Debug.LogError("Surface heightmap and hillShade was not received with error message: " + response.FormatMessage());

                               });
                       }
                    }
                }
            }
        
        /// <summary>
        /// In 2D view, resets the UVs of each mesh of a geological surface found in the given
        /// sublayer. In other views, or when the object is not found, only the final log line runs.
        /// </summary>
        public void NormalizeSurfaceContent(Guid subLayerContentId, Guid mapObjectContentId)
        {
            var secondLayer = Singleton<ContentManager>.Instance.ContentFactory.GetMapObjectSubLayerFromId(subLayerContentId);
            // Ids are compared by their string form, so the match is on identical Guid text.
            var mapObject = secondLayer?.MapObjects.FirstOrDefault(item => item.ContentId.ToString().Equals(mapObjectContentId.ToString()));
            if (mapObject != null)
            {
                // Only the 2D view mode keeps LayerRenderers, which the lookup below uses.
                if (Singleton<ContentManager>.Instance.CurrentViewType is ViewMode2D currentViewMode)
                {
                    var geoSurface = mapObject as GeologicalSurface;
                    var invGeoLeft = currentViewMode.LayerRenderers[secondLayer];
                    invGeoLeft.transform.Rotate(0,0,0);
                    if (geoSurface != null)
                    {
                        // Each mesh normalizes its own UVs; a map object that is not a
                        // GeologicalSurface is skipped.
                        foreach (var geoSurfaceMesh in geoSurface.GeoMeshData)
                        {
                            geoSurfaceMesh.NormalizeUvs();
                        }
                    }
                    Debug.Log(invGeoLeft.name);
                }
            }
            Debug.Log("Surface Added To Layer");
        }

        /// <summary>
        /// Reads a ZMAP+ grid locally into a PNG image and header metadata, and stores them as a
        /// pending conversion result, so that a later save of contentId finds its textures without
        /// calling GetSurfaceMetaImageFile.
        /// </summary>
        public SurfaceCloudServices LoadZmapPlusSurface(string surfacePath, Guid contentId)
        {
            ZMapPlusReader reader = new ZMapPlusReader();
            reader.Init(surfacePath);
            var textureProcess = new SurfaceTextureCreation();
            var zmap = textureProcess.LoadZmapPlusSurface(surfacePath);
            var meta = textureProcess.MapZMapPlusHeaderToGeoTiffMetadata(reader.ZmapPlusMetaData);
            // The first argument fills the slot that GetSurfaceMetaImageFile fills with
            // "CorrectDepthValue"; here it is the text "false".
            SurfaceOriginalPng original = new SurfaceOriginalPng("false",meta,Convert.ToBase64String(zmap.EncodeToPNG()))
                {ContentId = contentId};
            // Added without a duplicate check, so an older entry for the same contentId would
            // still be found first.
            this.SurfaceCloudServices.Add(original);
            return original;
        }

        /// <summary>
        /// Deletes the chosen mapobject from the cosmos "FileData" container and cloud, removing
        /// it from search etc.
        /// </summary>
        /// <param name="mapObject">The mapObject to delete</param>
        public void DeleteSurface(MapObject mapObject)
        {
            // First fetch item from the cloud to step back up the API call 'stack'
            SessionManager.Instance.WebClient.GetContent(mapObject.ContentId, (req, res) =>
            {
                // Delete chain: read the content to find the surface id, delete the stored item,
                // delete the content, and only then clear local state. Any failed step stops the
                // chain and leaves local state as it was.
                if (res != null && res.IsSuccess)
                {
                    var getContentResult = JsonConvert.DeserializeObject<SurfaceDataForContentModel>(res.DataAsText);
                    // The id deleted below is the surface id read from the content response, not
                    // mapObject.ContentId.
                    var surfaceId = Guid.Parse(getContentResult.SurfaceResult.id);
                    Debug.Log($"Surface Cosmos data Item to be deleted  {FileNameConstants.DrawingDataFileName} with content id : {surfaceId}");
                    // The stored surface item is removed using the drawing-data file name.
                    SessionManager.Instance.WebClient.DeleteCosmosItem(surfaceId, "Surface",
                        FileNameConstants.DrawingDataFileName, (req2, res2) =>
                        {
                            // Second, delete content item from cosmos
                            if (res2 != null && res2.IsSuccess)
                            {
                                Debug.Log($"Surface Cosmos Item deleted with a result of {res2?.StatusCode}: {res2?.Message}");
                                // The content item is removed only after the stored item was
                                // deleted.
                                SessionManager.Instance.WebClient.DeleteContent(surfaceId, (req3, res3) =>
                                {
                                    // Third, remove content item from cloud i.e. 'super' delete it
                                    if (res3 != null && res3.IsSuccess)
                                    {
                                        Debug.Log($"Surface Content deleted with a result of {res3?.StatusCode} {res3?.Message}.");
                                        // Local removal runs only after both remote deletes
                                        // succeeded.
                                        ClearMapObject(mapObject);
                                    }
                                    else
                                    {
                                        Debug.Log($"Surface Content could not be deleted with a result of {res3?.StatusCode} {res3?.Message}.");
                                    }
                                });
                                
                            }
                            else
                            {
                                Debug.Log($"Surface Cosmos Item could not be deleted with status code: {res2?.StatusCode} and error message: {res2?.Message}");
                            }
                        });
                }
                else
                {
                    Debug.LogError("Surface delete: Could not get the content for the request content id. Error: " + res.FormatMessage());
                }
            });
        }

        /// <summary>
        /// Clears surface by element by content id
        /// </summary>
        private void ClearMapObject(MapObject mapObject)
        {
            // Removes the map object from its sublayer and from search, drops its saved popup
            // settings and render object, takes it out of the surface list, and disposes it. The
            // SurfaceObjectCollection indexer requires the object to be loaded, or it throws
            // KeyNotFoundException.
            Singleton<DataManager>.Instance.DeleteItemFromSublayer(mapObject.ContentId);
                        // Clear items from search
                        SearchManager.GetManager().RemoveKeys(new MapObject[] {mapObject});
                        // Clear items from surface object collection
                        var surfaceRendererToRemove = SurfaceObjectCollection[mapObject.ContentId];
                        // The settings object taken from the render object is removed from the
                        // user preferences, so its popup settings are not kept after the delete.
                        ApplicationSettings.UserPreferences.SurfaceSettingsCollection.RemoveSurfacePopupUserSetting(surfaceRendererToRemove.SurfacePopupUserSettings);
                        SurfaceObjectCollection.Remove(mapObject.ContentId);
                        // Clear items from surface loader
                        var newMapObject =  _surfaces.FirstOrDefault(item => item.ContentId.Equals(mapObject.ContentId));
                        if (newMapObject != null)
                        {
                            _surfaces.Remove( newMapObject);
                        }
                        // Disposal comes last, after every collection has dropped its reference.
                        mapObject.Dispose();
        }

        /// <summary>
        /// Returns a zip archive with one entry named fileName that holds text. StreamWriter's
        /// default encoding is UTF-8 without a byte order mark.
        /// </summary>
        public byte[] CreateZipFromText(string text, string fileName)
        {
            using (var archiveStream = new MemoryStream())
            {
                // leaveOpen keeps the MemoryStream usable after the archive is disposed. Disposing
                // the archive writes the zip's central directory, which must happen before
                // ToArray.
                using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(fileName).Open()))
                    {
                        writer.Write(text);
                    }
                }

                // Called after the archive's using block, so the returned bytes form a complete
                // zip.
                return archiveStream.ToArray();
            }
        }
        
        /// <summary>
        /// Same pattern as CreateZipFromText, but for binary data in a single entry named
        /// entryName.
        /// </summary>
        public byte[] CreateZipFromByteArray(byte[] data, string entryName)
        {
            using (var inputStream = new MemoryStream(data))
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    // The archive is disposed, which finalizes the zip, before
                    // outputStream.ToArray runs, and leaveOpen keeps the stream alive for that
                    // call.
                    using (ZipArchive archive = new ZipArchive(outputStream, ZipArchiveMode.Create, leaveOpen: true))
                    {
                        using (var entryStream = archive.CreateEntry(entryName).Open())
                        {
                            inputStream.CopyTo(entryStream);
                        }
                    }
                    return outputStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets required encoding data type from a zipped response
        /// </summary>
        /// <param name="zipData"></param>
        /// <returns></returns>
        private string ExtractFilesFromZip(byte[] zipData)
        {
            // Each entry is read fully into memory, but only the first one is returned, decoded as
            // UTF-8.
            var files = new List<byte[]>();
            
            using (var zipArchiveStream = new MemoryStream(zipData))
            using (ZipArchive archive = new ZipArchive(zipArchiveStream))
            {
                // Entry order follows the zip's central directory, so "first" means the first
                // entry listed in the archive.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        Stream zipStream = entry.Open();
                        zipStream.CopyTo(stream);
                        
                        var file = entry.Name.Split('.');
                        files.Add(stream.ToArray());

                    }
                }
            }
            // An archive with no entries throws ArgumentOutOfRangeException here.
            var returnFile = Encoding.UTF8.GetString(files[0]);
            
            return returnFile;
        }
        
        /// <summary>
        /// Returns the <see cref="SurfaceObject2D"/> for the LoadedSurface list
        /// </summary>
        /// <param name="surfaceContentId"></param>
        /// <returns>If the items is in the list it will return the <see cref="SurfaceObject2D"/> else it will be NULL</returns>
        public SurfaceObject2D GetSurface(Guid surfaceContentId)
        {
            // TryGetValue avoids the KeyNotFoundException the indexer would throw; unknown ids
            // give null.
            return SurfaceObjectCollection.TryGetValue(surfaceContentId, out var surfaceObject2D) ? surfaceObject2D : null;
        }

        /// <summary>
        /// Gets required encoding data type from a zipped response
        /// </summary>
        /// <param name="zipData"></param>
        /// <returns></returns>
        private Dictionary<string,byte[]> ExtractContoursFromZip(byte[] zipData)
        {
            // Maps the part after the first dot of each entry name to that entry's bytes, for
            // ExtractShapeFileFromZip.
            var files = new Dictionary<string, byte[]>();
            
            using (var zipArchiveStream = new MemoryStream(zipData))
            using (ZipArchive archive = new ZipArchive(zipArchiveStream))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        Stream zipStream = entry.Open();
                        zipStream.CopyTo(stream);
                        
                        var file = entry.Name.Split('.');
                        // "surfaceContours.shp" becomes key "shp". A name without a dot throws
                        // IndexOutOfRangeException, and "a.b.shp" becomes key "b". Two entries
                        // with the same key make Dictionary.Add throw ArgumentException.
                        files.Add(file[1],stream.ToArray());

                    }
                }
            }

            return files;
        }

        /// <summary>
        /// Save result: the surface's GeoJSON Feature and whether the save chain reached the point
        /// of success.
        /// </summary>
        public delegate void OnSaveToCloudFinishedDelegate(Feature f, bool success);
        /// <summary>
        /// Texture result: the built cache entry, or null when no pending conversion result exists,
        /// and whether the request succeeded.
        /// </summary>
        public delegate void OnGettingMetaDataFinishedDelegate(SurfaceMetaTextureFromCloud m, bool success);
        /// <summary>
        /// Conversion result: a SurfaceOriginalPng carrying either data or an error message, and
        /// whether conversion succeeded.
        /// </summary>
        public delegate void OnGettingOriginalImgFinishedDelegate(SurfaceCloudServices m, bool success);
    }
}
