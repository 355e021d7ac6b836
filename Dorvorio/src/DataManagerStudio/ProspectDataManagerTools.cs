/*
 * Imports prospect features from GeoJSON files and uploads them together as one collection.
 * OnFileLoad reads each file ending in json as a FeatureCollection, adds every feature to
 * MetaFiles, and lists it on the canvas under its Name property. UploadAll subscribes Upload to
 * OnCreated and asks the server to create a new content item. When the create response succeeds,
 * OnCreated passes on the returned id, and Upload sends all collected features as
 * prospectCollection.json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using BestHTTP;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models;
using Dorvorio.Models.API.Content;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.NPD.Prospect;
using Newtonsoft.Json;

namespace Dorvorio.DataManagerStudio
{ 
    public class ProspectDataManagerTools : BaseContentDataManagerTool
    {
        private readonly Dictionary<FileAndId, INpdProspect> _localRawData;
        private readonly INpdProspectIo _prospectIo;
        private readonly IProspectManager _prospectManager;
        private int _counter;
        public event Action<Guid> OnCreated;
        
        public ProspectDataManagerTools() : base("Prospect")
        {
            _localRawData = new Dictionary<FileAndId, INpdProspect>();
            _prospectManager = DataManagerFactory.GetProspectManager();
            _prospectIo = new NpdProspectIoJsonNet();
            // Extensions are given without a leading dot.
            FileImportExtensions = new []{"json","shp"};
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
                    // Files ending in shp are passed over. Any name ending in json is read, so
                    // area.geojson is imported as well.
                    if (!file.EndsWith("shp"))
                    {
                        if (file.EndsWith("json"))
                        {
                            var f = JsonConvert.DeserializeObject<FeatureCollection>(File.ReadAllText(file));
                            foreach (var feature in f.Features)
                            {
                                // A feature without a Name property fails here and ends up in the
                                // catch below. Features added before the failure stay in
                                // MetaFiles.
                                var name = feature.Properties["Name"].ToString();
                                MetaFiles.Add(feature);
                                // The new Guid is only for the canvas entry; the upload uses the
                                // id returned by the create call.
                                DataManagerStudio.Instance.Canvas.Prospects.AddLocalElement(true, name,
                                    new ContentModel(ContentType, Guid.NewGuid()));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The file is listed as failed with Guid.Empty and logged. The exception is
                    // then rethrown, so files after it in the list are not processed.
                    DataManagerStudio.Instance.Canvas.Prospects.AddLocalElement(false, file,
                        new ContentModel(ContentType, Guid.Empty));
                    DataManagerStudio.Instance.WriteToLog("Error: " + e.Message);
                    throw;
                }
            }
        }
        public override void UploadAll()
        {
            OnCreated += Upload;
            Guid id = Guid.NewGuid();
            // A locally generated id goes into the create request, but Upload receives the id from
            // the response.
            DataManagerStudio.Instance.WebClient.CreateContent(id, ContentType, OnCreateComplete);
        }
        void OnCreateComplete(HTTPRequest req, HTTPResponse res)
        {
            // The body is parsed without checking the status code.
            var result = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
            // The log shows "missing" when the response has no success flag or no result.
            string id = "missing";
            if (result.success && result.result != null)
            {
                id = result.result.id;
                // Guid.Parse throws if the server's id is not a Guid.
                OnCreated?.Invoke(Guid.Parse(id));
            }
            DataManagerStudio.Instance.WriteToLog((string
                .Format("Create response for Id: {0} returned with StatusCode {1}.", id, res.StatusCode)));
        }
        private void Upload(Guid id)
        {
            // Every feature collected across all loads goes into this single collection.
            var f = new FeatureCollection(MetaFiles);
            string jsonString = JsonConvert.SerializeObject(f);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(jsonString);
            DataManagerStudio.Instance.WebClient.Upload(id, bytes, "prospectCollection.json",
                DataManagerStudio.Instance.GenericLogResultCallback);
        }
    }
}
