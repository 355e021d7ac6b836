/*
 * Imports published-play shapefiles and uploads them as a single GeoJSON content item. OnFileLoad
 * checks each selected .shp file, parses it with "ED50" and 32, appends its features to a shared
 * collection, and adds one local row per feature named from its plyPlayNam property. UploadAll
 * creates a content entry. When the server answers successfully, OnCreated fires with the returned
 * id, and Upload serializes the whole collection as published_play_outlines.json. The collection
 * is never cleared in this class, so it keeps growing across imports.
 */
using System;
using System.IO;
using BestHTTP;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.DataManagerStudio
{
    public class NpdPublishedPlaysDataManagerStudioTools : BaseContentDataManagerTool
    {
        /// <summary>
        /// Collects features from every parsed file and import, and is serialized whole at upload
        /// time.
        /// </summary>
        private FeatureCollection _publishedPlays = new FeatureCollection();

        /// <summary>
        /// Raised with the id that the server returns for the created content.
        /// </summary>
        public event Action<Guid> OnCreated;
        
        public NpdPublishedPlaysDataManagerStudioTools() : base("NpdPublishedPlaysRaw") 
        {
            // The four shapefile component extensions offered for import; only .shp files are
            // parsed below.
            FileImportExtensions = new []
            {
                "shp",
                "shx",
                "prj",
                "dbf"
            };
        }

        protected override void OnFileLoad(bool canceled, string[] files)
        {
            // Cancelling only logs a message; already collected features are kept.
            if (canceled)
            {
                DataManagerStudio.Instance.WriteToLog("Import canceled.");
                return;
            }

            foreach (var file in files)
            {
                try
                {
                    // EndsWith is case-sensitive here, so a file ending in ".SHP" is skipped
                    // without a message.
                    if (file.EndsWith(".shp"))
                    {
                        // Checks the validity of this shapefile before parsing it.
                        var validObject = ReadFromFile(file);
                        
                        // Invalid shapefiles are skipped without logging.
                        if (!validObject.IsValid) continue;

                        // Each .shp adds its plays to _publishedPlays, so every file parsed gets
                        // uploaded.
                        var plays = ShapeParser.ParseFile(file, "ED50", 32);
                        _publishedPlays.Features.AddRange(plays.Features);
                        
                        foreach (var feature in plays.Features)
                        {
                            // A feature without the plyPlayNam key throws, and the catch below
                            // logs the error.
                            var name = feature.Properties["plyPlayNam"].ToString();
                    
                            // Each row gets a fresh random id, unrelated to the id that UploadAll
                            // later uses.
                            DataManagerStudio.Instance.Canvas.Plays.AddLocalElement(true, name, 
                                new ContentModel(ContentType, Guid.NewGuid()));
                        }
                    }
                }
                catch (Exception e)
                {
                    DataManagerStudio.Instance.WriteToLog("Error: " + e.Message);
                    // The rethrow stops the loop, so files after a failing one are not processed.
                    throw;
                }
            }
        }

        private FileImportValidity ReadFromBytes(string[] files)
        {
            var shapeFile = string.Empty;
            var shxBytes = new byte[0];
            var dbfBytes = new byte[0];
            var shpBytes = new byte[0];
            var prjBytes = new byte[0];
            var dbfStream = new MemoryStream();
            var prjStream = new MemoryStream();
            

            foreach (var file in files)
            {
                if (file.EndsWith(".shp"))
                {
                    shapeFile = file;
                    var stream = new MemoryStream(System.IO.File.ReadAllBytes(file));
                    shpBytes = stream.ToArray();
                }
                
                if (file.EndsWith(".shx"))
                {
                    var stream = new MemoryStream(System.IO.File.ReadAllBytes(file));
                    shxBytes = stream.ToArray();
                }
                    
                if (file.EndsWith(".dbf"))
                {
                    dbfStream =  new MemoryStream(System.IO.File.ReadAllBytes(file));
                    dbfBytes = dbfStream.ToArray();
                }
                    
                if (file.EndsWith(".prj"))
                {
                    prjStream = new MemoryStream(System.IO.File.ReadAllBytes(file));
                    prjBytes = prjStream.ToArray();
                }
            }

            if (dbfBytes.Length == 0) dbfBytes = null;
            if (prjBytes.Length == 0) prjBytes = null;
            
            return ShapeParser.CheckValidity(shapeFile);
        }
        
        private FileImportValidity ReadFromFile(string fileName)
        {
            return ShapeParser.CheckValidity(fileName);
        }

        /// <summary>
        /// Runs the raw upload and then the meta step.
        /// </summary>
        public override void UploadAll()
        {
            CreateAndUploadAllRawContent();
            CreateAndUploadAllMetaContent();
        }

        private void CreateAndUploadAllMetaContent()
        {
            
        }
        
        private void CreateAndUploadAllRawContent()
        {
            //Logic that creates an ID and a content element, and uploads data to the element afterwards
            OnCreated -= Upload;
            // Together with the removal just before it, Upload stays attached only once however
            // often UploadAll runs, so each successful creation triggers one upload.
            OnCreated += Upload;
            // A new id is sent on every call, but Upload uses the id read back from the response.
            var id = Guid.NewGuid();
            DataManagerStudio.Instance.WebClient.CreateContent(id, ContentType, OnCreateComplete);
        }
        
        private void OnCreateComplete(HTTPRequest req, HTTPResponse res)
        {
            // A failed creation triggers no upload and no log entry.
            if (res.IsSuccess)
            {
                var deserialized = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                // The event fires only if the body reports success and carries a result; its id
                // string must parse as a GUID.
                if (deserialized.success && deserialized.result != null) OnCreated?.Invoke(Guid.Parse(deserialized.result.id));
            }
        }

        private void Upload(Guid id)
        {
            // Serializes everything collected so far, including features from earlier imports.
            var serialized = JsonConvert.SerializeObject(_publishedPlays);
            var byteData = System.Text.Encoding.UTF8.GetBytes(serialized);
                    
            DataManagerStudio.Instance.WebClient.Upload(id, byteData, "published_play_outlines.json", DataManagerStudio.Instance.GenericLogResultCallback);
        }
    }
}
