/*
 * Fetches and creates data sources through the studio's web client. Fetching runs on login success
 * or on request: it lists all content of the data-source type, downloads every file URL in each
 * result, deserializes each file as a DataSourceDto, and adds it to the data-sources page.
 * Creating takes two requests: CreateContent registers the source's id, then the callback
 * serializes the pending source and uploads it as DataSource.json. The pending source sits in one
 * field between those steps, so a second CreateDataSource before the first callback replaces it.
 */
using System;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using File = Dorvorio.Models.API.Content.File;

namespace Dorvorio.DataManagerStudio
{
    public class DataSourceDataManagerStudioTools
    {
        /// <summary>
        /// Holds the source between CreateDataSource and OnDataSourceCreated.
        /// </summary>
        private DataSource _dataSourceToUpload;

        public DataSourceDataManagerStudioTools()
        {
            // Requires DataManagerStudio.Instance and its WebClient to exist when this object is
            // constructed, so that a fetch starts after each login.
            DataManagerStudio.Instance.WebClient.OnLoginSuccess += GetDataSources;
        }

        public void GetDataSources()
        {
            DataManagerStudio.Instance.WebClient.GetAllContentOfType(nameof(DataSourceDto), OnGotDataSources);
        }
        
        private void OnGotDataSources(HTTPRequest req, HTTPResponse res)
        {
            var deserialized = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
            
            // An empty result list is logged with the failure message.
            if (deserialized.result.Any())
            {
                var dataSourceCount = 0;
                
                foreach (var result in deserialized.result)
                {
                    var files = result.files;
            
                    // Results without files are skipped and are not counted.
                    if (!files.Any()) continue;
                    
                    foreach (var file in files)
                    {
                        // Each file is fetched separately and its callback runs later, so rows can
                        // appear after the count below has been logged.
                        DataManagerStudio.Instance.WebClient.GetContentFromUrl(file.url, 
                            (req2, res2) =>
                            {
                                // Missing or unsuccessful file responses are dropped without
                                // logging.
                                if (res2 == null || !res2.IsSuccess) return;
                        
                                var dataSourceDto = JsonConvert.DeserializeObject<DataSourceDto>(res2.DataAsText);
                                TryAddDataSource(dataSourceDto);
                            });
                    }
                    
                    // Counts results that have files, not files or rows added; for example 3
                    // results of which one has no files logs "Got 2".
                    dataSourceCount += 1;
                }
                
                DataManagerStudio.Instance.WriteToLog($"Got {dataSourceCount} data sources from cloud.");
            }
            else
            {
                DataManagerStudio.Instance.WriteToLog("Get data sources from cloud failed.");
            }
        }
        
        private void TryAddDataSource(DataSourceDto dataSourceDto)
        {
            var dataSource = new DataSource(dataSourceDto);
            DataManagerStudio.Instance.Canvas.DataSources.AddDataSourceElement(dataSource);
        }

        public void CreateDataSource(DataSource dataSource)
        {
            _dataSourceToUpload = dataSource;

            DataManagerStudio.Instance.WebClient.CreateContent(dataSource.ContentId, nameof(DataSourceDto), OnDataSourceCreated);
        }

        /// <summary>
        /// The response is not inspected, and the id comes from the stored source rather than from
        /// the response.
        /// </summary>
        private void OnDataSourceCreated(HTTPRequest request, HTTPResponse response)
        {
            var id = _dataSourceToUpload.ContentId;
            
            // Converts the source and each of its sublayers into DTOs, including each sublayer's
            // type info and its set infos as an array, before serializing.
            var contentToUpload = JsonConvert.SerializeObject(new DataSourceDto
            (_dataSourceToUpload.ContentId, 
                _dataSourceToUpload.Name, 
                _dataSourceToUpload.Description, 
                _dataSourceToUpload.UpdatedOn, 
                _dataSourceToUpload.SubLayers.Select(s => new SubLayerDto(s.ContentId, s.Name, s.Description, new DataTypeInfoDto(s.DataTypeInfo), s.SetInfos.Select(x => new DataSetInfoDto(x)).ToArray(),
                            s.LayerContent))
                    .ToList()));
            
            // Uploaded as UTF-8 JSON under a fixed file name on the content with the source's id.
            var byteData = System.Text.Encoding.UTF8.GetBytes(contentToUpload);
            var fileName = "DataSource.json";
            
            DataManagerStudio.Instance.WebClient.Upload(id, byteData, fileName, OnDataSourceUploaded);
        }
        
        private void OnDataSourceUploaded(HTTPRequest request, HTTPResponse response)
        {
            DataManagerStudio.Instance.WriteToLog($"DataSource Upload returned with status-code {response.StatusCode} and message: {response.Message}.");

        }

        /// <summary>
        /// Builds the content metadata by hand, as a private "DataSource" entry stamped with
        /// today's date, and uploads the serialized DataSource itself rather than a DataSourceDto.
        /// </summary>
        public void UpdateDataSource(Guid id, string url, File[] files, string fileName, bool isPublished, DataSource dataSource)
        {
            var result = new Result();
            result.id = id.ToString();
            result.url = url;
            result.files = files;
            result.contentType = "DataSource";
            result.lastExecutionTime = DateTime.Today;
            result.trigger = null;
            result.isPublished = isPublished;
            result.isPublic = false;
            
            var serialized = JsonConvert.SerializeObject(dataSource);
            var byteData = System.Text.Encoding.UTF8.GetBytes(serialized);
                    
            // The metadata update and the file upload are issued back to back without waiting on
            // each other, and both report through the generic log callback.
            DataManagerStudio.Instance.WebClient.UpdateContent(result, DataManagerStudio.Instance.GenericLogResultCallback);
            DataManagerStudio.Instance.WebClient.Upload(id, byteData, fileName, DataManagerStudio.Instance.GenericLogResultCallback);
        }
    }
}
