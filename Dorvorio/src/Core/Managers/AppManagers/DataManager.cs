/*
 * Keeps the application's list of data sources and data providers, fetched from a content service
 * and held in paired DTO and model lists, and handles editing, uploading and deleting of sources,
 * sub-layers and their map items. The constructor starts several asynchronous fetches, for
 * providers, well tops, licence data and production profiles. It also hooks a color-data callback
 * that releases any actions queued through CallOnDependenciesLoaded. Each fetched DTO list is
 * matched against the local one with SyncCollection, so additions and removals reach both lists,
 * and then OnDataSourcesUpdated is raised. Each DataSource created here subscribes
 * DirtyDataSource, so edits schedule a next-frame upload that sends the source back as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.API;
using Dorvorio.IO.DataSources;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Models.Colors;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using UnityEngine;
using DataProvider = Dorvorio.Models.DataSourceLayer.DataProvider;
using ISubLayer = Dorvorio.Models.DataSourceLayer.ISubLayer;

namespace Dorvorio.Core.Managers.AppManagers {
    /// <summary>
    /// One shared instance, reached through Singleton&lt;DataManager&gt;. Its constructor makes
    /// network calls, so creating the instance starts loading.
    /// </summary>
    public class DataManager : Singleton<DataManager> {
        /// <summary>
        /// Raised only after an upload succeeds and the source's permissions have been refreshed.
        /// </summary>
        public event Action<IEditableDataSource> DataSourceUploaded;

        /// <summary>
        /// Actions waiting for color data. They run once, when the color service's callback fires.
        /// </summary>
        private Action _onDependencySourcesLoaded;
        /// <summary>
        /// Set to true by the color callback. After that, CallOnDependenciesLoaded runs new actions
        /// at once instead of queuing them.
        /// </summary>
        private bool _dependencySourcesLoaded = false;
        
        public IEnumerable<DataSource> DataSources => _dataSources;
        public IEnumerable<DataProvider> DataProviders => _dataProviders;
        /// <summary>
        /// Blocks overlapping data source fetches in GetDataSources. OnGotDataSources clears it on
        /// success and on failure, and the handler in LoadDataSourceFromId reads it.
        /// </summary>
        public readonly BoolWatchable IsLoadingDataSources = new BoolWatchable();

        /// <summary>
        /// Parallel lists. The DTO list is what fetched DTOs are synced against, and each model is
        /// matched to its DTO by ContentId when removed.
        /// </summary>
        private readonly List<DataSourceDto> _dataSourcesDto = new List<DataSourceDto>();
        private readonly List<DataSource> _dataSources = new List<DataSource>();

        private readonly List<DataProviderDto> _dataProviderDtos = new List<DataProviderDto>();
        private readonly List<DataProvider> _dataProviders = new List<DataProvider>();

        // Events
        public event Action<IEnumerable<DataSource>> OnDataSourcesUpdated;
        public event Action<IEnumerable<DataProvider>> OnDataProvidersUpdated; 
        
        // APIs
        private readonly IDorvorioApiClient _client;

        // Cors Fix
        private static readonly string CorsFix = "https://cors-anywhere.herokuapp.com/";

        /// <summary>
        /// The client must be assigned first, because each fetch below uses it. The calls return at
        /// once and their results arrive later in callbacks.
        /// </summary>
        public DataManager() {
            _client = SessionManager.Instance.WebClient;
            FetchAvailableDataSources();
            GetDataProviders();
            GetWelltops();
        
            GetLicencesData();
            DataManagerFactory.GetPortfolioManager().GetProductionProfilesData();
        }

        /// <summary>
        /// Runs the action synchronously if color data has already arrived. Otherwise it is added
        /// to the multicast delegate and runs when the color callback fires.
        /// </summary>
        public void CallOnDependenciesLoaded(Action callAction) {
            if (_dependencySourcesLoaded) {
                callAction.Invoke();
                return;
            }
            _onDependencySourcesLoaded += callAction;
        }

        /// <summary>
        /// Only installs the color-data callback. The data source list itself is fetched by
        /// GetDataSources.
        /// </summary>
        public void FetchAvailableDataSources() {
            GetCosmosColorData();
        }

        #region DataProviders

        public void GetDataProviders() {
            // Each provider's ContentId goes through Guid.Parse before the try block below, so a
            // malformed id throws out of this callback instead of being logged.
            _client.GetAllCosmosItemsOfType(ContentTypeConstants.DataProvider, (request, response) => {
                if (response.IsSuccess) {
                    List<DataProviderDto> providers = JsonConvert.DeserializeObject<GetDataProviderModel>(response.DataAsText).result.Select(x =>
                            new DataProviderDto(Guid.Parse(x.ContentId), x.Name, x.ShortName, x.HomepageUrl, x.LogoUrl))
                        .ToList();

                    // An empty result only logs, and the existing provider lists stay as they are.
                    if (providers.Any()) {
                        try {
                            // The first callback gets DTOs to add and the second gets DTOs to
                            // drop. Both keep the DTO list and the model list in step, and models
                            // are matched by ContentId.
                            providers.SyncCollection(_dataProviderDtos, dto => {
                                _dataProviderDtos.Add(dto);
                                _dataProviders.Add(new DataProvider(dto));
                            }, dto => {
                                _dataProviders.Remove(_dataProviders.FirstOrDefault(d => d.ContentId.Equals(dto.ContentId)));
                                _dataProviderDtos.Remove(dto);
                            }, null);
                        }
                        catch (Exception e) {
                            Debug.LogError($"OnGotDataProviders failed\n{e}");
                        }


                        OnDataSourcesUpdated?.Invoke(_dataSources);
                    }
                    else {
                        Debug.LogError("No content available");
                    }
                }
            });
        }

        #endregion

        /// <summary>
        /// Takes the files of the first NpdStratigraphyRaw item only, downloads the file with this
        /// exact name, and passes its text to the well tops manager. If no file matches, nothing is
        /// loaded.
        /// </summary>
        private void GetWelltops() {
            _client.GetAllContentOfType("NpdStratigraphyRaw", (req, res) => {
                if (res != null && res.IsSuccess) {
                    var response = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText);
                    if (response.result.Any()) {
                        foreach (var file in response.result.First().files) {
                            if (file.fileName.Equals("strat_litho_wellbore.csv")) {
                                _client.GetContentFromUrl(file.url, (req2, res2) => {
                                    if (res2 != null && res2.IsSuccess) {
                                        DataManagerFactory.GetWelltopsManager().LoadWelltopsFromStream(res2.DataAsText);
                                    }
                                });
                            }
                        }
                    }
                }
            });
        }

        private void GetLicencesData() {
            // All three filters are joined with "and", so a result must match content type, source
            // and type together.
            var queryParameterDtos = new QueryParameterDto[3] {
                new QueryParameterDto("and", "ContentType", "=", "LicenceData"),
                new QueryParameterDto("and", "Source", "=", "Dorvorio"),
                new QueryParameterDto("and", "Type", "=", "Licence Drill Status")
            };
            var parameter = new SearchFilterDto(queryParameterDtos);
            SessionManager.Instance.WebClient.Search(parameter, (request, res) => {
                if(res != null && res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<RootObject>(res.DataAsText);
                    // The parsed result is stored in Licence.LicenceData, where code outside this
                    // class can read it.
                    Licence.LicenceData = result.Result;

                    return;

                }else
                {
                    Debug.LogError("Licence data parsing failed. " + res.FormatMessage());
                }
            });
        }

        #region Cosmos

        private void GetCosmosColorData() {
            // Assigning replaces any callback already set on the color service. The flag is set
            // before the queued actions run, so an action that calls CallOnDependenciesLoaded
            // while running is executed at once.
            Singleton<ColorDataModalServices>.Instance.GotColorDataFromCosmos = () => {
                _dependencySourcesLoaded = true;
                _onDependencySourcesLoaded?.Invoke();
            };
        }

        public void SaveMappedLibraryColorToCloud(ColorMapping colorMap) {
        }

        private void OnColorSaved(HTTPRequest req, HTTPResponse res) {
            if (res != null && res.IsSuccess) {
                Debug.Log("ColorMapping Color upload success.");
            }
            else {
                Debug.Log("ColorMapping upload Failed. Failed with message " + res.Message + ".");
            }
        }

        #endregion

        #region DataSources

        /// <summary>
        /// The watchable is tested as a bool here. A second call while a request is pending returns
        /// without sending a new one, and that caller waits for the pending response.
        /// </summary>
        public void GetDataSources() {
            if (IsLoadingDataSources)
                return;
            IsLoadingDataSources.Value = true;
            _client.GetAllCosmosItemsOfType("DataSource", OnGotDataSources);
        }
        
        private void OnGotDataSources(HTTPRequest req, HTTPResponse res) {
            // Cleared before parsing, so a failed or empty response still allows a new fetch. It
            // is also already false when OnDataSourcesUpdated fires, which the handler in
            // LoadDataSourceFromId relies on.
            IsLoadingDataSources.Value = false;
            if (res != null && res.IsSuccess) {
                var allDataSourcesModel = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                // The wrapper keeps result as raw JSON. ToString turns it back into text, which is
                // then read as a list of DataSourceDto.
                var dataSourcesDtos = JsonConvert.DeserializeObject<List<DataSourceDto>>(allDataSourcesModel.result.ToString());

                if (dataSourcesDtos.HasContent()) {
                    try {
                        dataSourcesDtos.SyncCollection(_dataSourcesDto, dto => {
                            _dataSourcesDto.Add(dto);
                            // Sources created here are subscribed to DirtyDataSource, so later
                            // edits to them are uploaded.
                            var dataSource = CreateAndEnableDataSourceFromDto(dto); 
                            _dataSources.Add(dataSource);
                        }, dto => {
                            _dataSources.Remove(_dataSources.FirstOrDefault(d => d.ContentId.Equals(dto.ContentId)));
                            _dataSourcesDto.Remove(dto);
                        }, null);
                    }
                    catch (Exception e) {
                        Debug.LogError($"OnGotDataSources failed\n{e}");
                    }
                    // Raised even when the sync threw, and listeners then see whatever the lists
                    // hold at that point.
                    OnDataSourcesUpdated?.Invoke(_dataSources);
                }
                else {
                    Debug.LogError("No content available");
                }
            }
            else {
                Debug.LogError("Failed loading data. " + res.FormatMessage());
            }
        }

        #endregion

        #region LayerSettings

        /// <summary>
        /// Fetches the content's metadata, looks for a file named layerSettings.json ignoring case,
        /// downloads it and deserializes it. onLoaded is called only after every step succeeds, and
        /// never if no file matches.
        /// </summary>
        public void GetLayerSettingsFromCloud(Guid layerId, Action<IMainLayerSettings> onLoaded) {
            SessionManager.Instance.WebClient.GetContent(layerId, (req, res) => {
                if (res != null && res.IsSuccess) {
                    var singleLayerModel = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    if (singleLayerModel.success) {
                        foreach (Dorvorio.Models.API.Content.File file in singleLayerModel.result.files) {
                            if (file.fileName.ToLower().Equals("layerSettings.json".ToLower())) {
                                SessionManager.Instance.WebClient.GetContentFromUrl(file.url, (req2, res2) => {
                                    if (res2 != null && res2.IsSuccess) {
                                        var layerSettings = JsonConvert.DeserializeObject<IMainLayerSettings>(res2.DataAsText);
                                        onLoaded?.Invoke(layerSettings);
                                    }
                                });
                            }
                        }
                    }
                }
            });
        }

        #endregion

        /// <summary>
        /// A known source is loaded with all of its sub-layers at once.
        /// </summary>
        public void LoadDataSourceFromId(Guid contentId) {
            if (DataSources.Any(x => x.ContentId.Equals(contentId))) {
                var source = DataSources.First(x => x.ContentId.Equals(contentId));
                Singleton<ContentManager>.Instance.LoadAndDrawData(source, source.SubLayers);    
            }
            else {
                // When the source is unknown, a handler is added and the list is refetched, and
                // the load is retried on the next update. That handler removes itself once the
                // source is found or a data source fetch has completed.
                Action<IEnumerable<DataSource>> onUpdated = null;
                onUpdated = sources => {
                    var found = DataSources.FirstOrDefault(x => x.ContentId.Equals(contentId));
                    // Example: if an upload-created source raises the event while a fetch is
                    // pending and the id is still missing, the handler keeps waiting. Once the
                    // fetch's own result arrives with loading cleared, it detaches whether or not
                    // the id was found.
                    if (found == null && IsLoadingDataSources.Value)
                        return;
                    OnDataSourcesUpdated -= onUpdated;
                    if (found != null)
                        Singleton<ContentManager>.Instance.LoadAndDrawData(found, found.SubLayers);
                };
                OnDataSourcesUpdated += onUpdated;
                // If a fetch is already running, this returns early and the handler waits for that
                // fetch's result.
                GetDataSources();
            }
        }

        /// <summary>
        /// Builds the DTO with the local DateTime.Now, registers the model, and raises
        /// OnDataSourcesUpdated synchronously before any upload has happened.
        /// </summary>
        public DataSource CreateAndUploadNewDataSource(Guid id, string sourceName, string description, List<SubLayerDto> subLayers) {
            DataSourceDto dataSourceNew = new DataSourceDto(id, sourceName, description, DateTime.Now, subLayers);
            // The new DTO is added before the server knows of it, so the next sync will not add it
            // twice.
            _dataSourcesDto.Add(dataSourceNew);
            var dataSource = CreateAndEnableDataSourceFromDto(dataSourceNew); 
            _dataSources.Add(dataSource);
            // The upload is scheduled for the next frame, not sent here, so edits made right after
            // creation in this frame are included.
            DirtyDataSource(dataSource);
            OnDataSourcesUpdated?.Invoke(_dataSources);
            return dataSource;
        }

        /// <summary>
        /// The returned source is already subscribed, so every OnUpdated it raises schedules an
        /// upload.
        /// </summary>
        private DataSource CreateAndEnableDataSourceFromDto(DataSourceDto dto) {
            var dataSource = new DataSource(dto); 
            dataSource.OnUpdated += DirtyDataSource;
            return dataSource;
        }

        /// <summary>
        /// The owner is the current user: "Name Surname" as the name and the two first letters as
        /// the short name. For example, "Ab" and "Cd" give "Ab Cd" and "AC". An empty name or
        /// surname throws on indexing. The owner ContentId is a new Guid on each call.
        /// </summary>
        public SubLayer CreateSubLayerForDataSource(IEditableDataSource source, Guid id, string sublayerName, string description, DataType type, DataKind kind, string fileName, List<Guid> newItemIds) {
            DorvorioUserInfo info = SessionManager.Instance.CurrentUserInfo;
            var ownerData = new OwnerData() {
                ContentId = Guid.NewGuid(),
                Name = info.Name + " " + info.Surname,
                ShortName = $"{info.Name[0]}{info.Surname[0]}",
            };
            // The DataTypeInfo's third argument is the enum's name text, taken from
            // type.ToString().
            var newSubLayer = new SubLayer(id, sublayerName, description, new DataTypeInfo(type, kind, type.ToString()),new DataSetInfo[] {
                new DataSetInfo("Import", fileName, ownerData, "Shape import")
            }, newItemIds);
            source.AddSubLayer(newSubLayer);
            return newSubLayer;
        }

        #region  Upload layer & datasource

        /// <summary>
        /// Waits a frame before uploading a datasource to avoid spamming uploads with potentially several operations in a frame.
        /// </summary>
        private void DirtyDataSource(IEditableDataSource dataSource) {
            // The key includes the source's ContentId, so each source gets its own scheduled
            // upload. UploadDataSource reads the source when it runs, so it sends its latest
            // state.
            InputHandler.Instance.CallNextFrameId($"UploadDataSource_{dataSource.ContentId}", () => UploadDataSource(dataSource));
        }

        /// <summary>
        /// Takes a snapshot of the source and stamps it with the local time. If SubLayers is null,
        /// the DTO carries a null sub-layer list.
        /// </summary>
        private void UploadDataSource(IEditableDataSource dataSource) {
            var id = dataSource.ContentId;
            var name = dataSource.Name;
            var description = dataSource.Description;
            var dateTime = DateTime.Now;
            // Each sub-layer becomes a DTO holding its type info, its data set infos and its
            // content ids.
            var subLayers = dataSource.SubLayers?.Select(x => new SubLayerDto(x.ContentId, x.Name, x.Description, 
                new DataTypeInfoDto(x.DataTypeInfo), x.SetInfos.Select(s => new DataSetInfoDto(s)).ToArray(), x.LayerContent)).ToList();
            DataSourceDto dto = new DataSourceDto(id, name, description, dateTime, subLayers);
            var serializedDataSource = JsonConvert.SerializeObject(dto);
            var dataToBytes = System.Text.Encoding.UTF8.GetBytes(serializedDataSource);

            // Uses the same "DataSource" type and file name constant as DeleteDataSourceFromCloud,
            // so both calls address the same stored item.
            SessionManager.Instance.WebClient.CreateAndAddToCosmos(dto.ContentId, "DataSource", dataToBytes, FileNameConstants.DataSourceFileName, (req, res) => {
                if (res != null && res.IsSuccess) {

                    // Permissions are refreshed before DataSourceUploaded is raised, so listeners
                    // see the updated loader.
                    dataSource.PermissionLoader.Refresh();
                    DataSourceUploaded?.Invoke(dataSource);
                }
                else {
                    Debug.Log($"UploadDataSource '{dataSource.Name}' failed.\nId: {dataSource.ContentId}\n{res.FormatMessage()}");
                }
            });
        }

        /// <summary>
        /// Moves the sub-layer between sources. The load check casts both states to int, so if
        /// either side's state is the enum member with value zero, the sub-layer is not drawn in
        /// the target.
        /// </summary>
        public void MoveSubLayerToNewDataSource(IEditableSublayer layerToMove, IEditableDataSource fromSource, IEditableDataSource toSource) {
            fromSource.RemoveSubLayer(layerToMove);
            toSource.AddSubLayer(layerToMove);
            if ((int)layerToMove.State.Value > 0 && (int)toSource.State.Value > 0) {
                toSource.LoadAndDrawData(new[] { layerToMove });
            }
        }

        #endregion

        #region Delete & MoveObjectsBetweenLayers

        /// <summary>
        /// Moving to the same layer does nothing. The item is added to the new layer now and
        /// removed from the old one a frame later, so for one frame it is in both layers.
        /// </summary>
        public void MoveItemToNewSublayer(Guid mapObjectId, IEditableSublayer fromLayer, IEditableSublayer toLayer) {
            if (fromLayer.ContentId == toLayer.ContentId) {
                return;
            }

            toLayer.AddContent(mapObjectId, false);
            InputHandler.Instance.CallNextFrame(() => fromLayer.RemoveContent(mapObjectId), 1);
        }

        public void MoveItemsToNewSublayer(List<Guid> contentIds, IEditableSublayer fromLayer, IEditableSublayer toLayer) {
            if (fromLayer.ContentId == toLayer.ContentId) {
                return;
            }

            // Unlike the single-item move, both changes here happen at once. Map objects are
            // re-pointed only when both layers are Loaded.
            toLayer.AddContent(contentIds, false);
            fromLayer.RemoveContent(contentIds);
           
            if (fromLayer.State == LoadingState.Loaded && toLayer.State == LoadingState.Loaded) {
                Singleton<ContentManager>.Instance.SetMapObjectLayer(contentIds, toLayer);
            }
        }
        
        public void MoveAllItemsBetweenSubLayers(IEditableSublayer fromLayer, IEditableSublayer toLayer) {
            if (fromLayer.ContentId == toLayer.ContentId) {
                return;
            }

            // The content is added before the old layer is emptied. The later SetMapObjectLayer
            // uses a copy of the content taken before that removal.
            var movedContent = fromLayer.LayerContent.ToList();
            // The add and the remove are both given the old layer's live collection. The copy
            // taken above is what is handed to SetMapObjectLayer.
            toLayer.AddContent(fromLayer.LayerContent, false);
            fromLayer.RemoveContent(fromLayer.LayerContent);
            if (fromLayer.State == LoadingState.Loaded && toLayer.State == LoadingState.Loaded) {
                Singleton<ContentManager>.Instance.SetMapObjectLayer(movedContent, toLayer);
            }

        }

        public void DeleteItemFromSublayer(Guid contentId, IEditableSublayer subLayer) {
            subLayer.RemoveContent(contentId);
        }

        /// <summary>
        /// Finds the owning sub-layer through the content factory. An id with no sub-layer is
        /// ignored.
        /// </summary>
        public void DeleteItemFromSublayer(Guid contentId) {
            IEditableSublayer subLayer = Singleton<ContentManager>.Instance.ContentFactory.GetSubLayerForContentId(contentId);
            if (subLayer != null) {
                DeleteItemFromSublayer(contentId, subLayer);
            }
        }

        #endregion

        #region Renaming

        /// <summary>
        /// Renames a datasource
        /// </summary>
        public void RenameDataSource(IEditableDataSource dataSource, string newName) {
            // Only the empty string is rejected, so a name of spaces is accepted. A null name
            // throws when Equals is called on it.
            if (!newName.Equals(string.Empty)) {
                dataSource.Rename(newName);
            }
        }

        /// <summary>
        /// Uses the same empty-string rule as RenameDataSource.
        /// </summary>
        public void RenameSubLayer(IEditableSublayer subLayer, string newName) {
            if (!newName.Equals(string.Empty)) {
                subLayer.Rename(newName);
            }
        }

        #endregion

        #region Must refactor out

        #region Delete Sublayer and objects

        /// <summary>
        /// The unsubscribe comes first, so removing sub-layers does not schedule an upload of a
        /// source that is being deleted. DeleteSubLayerAndObjects calls back synchronously, so with
        /// 3 sub-layers the count reaches 3 on the last loop and the cloud delete runs then. With 0
        /// sub-layers it runs right away.
        /// </summary>
        public void DeleteDataSourceAndAllContent(IEditableDataSource dataSource) {
            dataSource.OnUpdated -= DirtyDataSource;
            var subLayers = dataSource.SubLayerCount;
            var deleted = 0;
            if (subLayers.Equals(0)) {
                DeleteDataSourceFromCloud(dataSource);
            }
            // Loops over a copy, because RemoveSubLayer changes the source's sub-layer collection.
            foreach (IEditableSublayer subLayer in dataSource.SubLayers.ToArray()) {
                DeleteSubLayerAndObjects(dataSource, subLayer, () => {
                    deleted++;
                    if (deleted.Equals(subLayers)) {
                        DeleteDataSourceFromCloud(dataSource);
                    }
                });
            }
        }

        /// <summary>
        /// Starts the server deletions but does not wait for them. The callback is invoked as soon
        /// as the sub-layer has been detached.
        /// </summary>
        public void DeleteSubLayerAndObjects(IEditableDataSource dataSource, IEditableSublayer subLayerToDelete, Action subLayerDeleted) {
            DeleteAllContentFromSublayer(subLayerToDelete);
            dataSource.RemoveSubLayer(subLayerToDelete);
            subLayerDeleted.Invoke();
        }

        private void DeleteAllContentFromSublayer(IEditableSublayer subLayerToDelete) {
            // For each item, the drawing file, the filter file and then the content record are
            // deleted in a chain. Each step starts when the one before it responds, whatever that
            // response was.
            foreach (Guid contentId in subLayerToDelete.LayerContent) {
                string contentType = subLayerToDelete.DataTypeInfo.ContentType;
                SessionManager.Instance.WebClient.DeleteCosmosItem(contentId, contentType, FileNameConstants.DrawingDataFileName, (req, res) =>
                    {
                        SessionManager.Instance.WebClient.DeleteCosmosItem(contentId, contentType, FileNameConstants.FilterDataFileName, (req2, res2) =>
                            {                                
                                SessionManager.Instance.WebClient.DeleteContent (contentId, (req3, res3) =>
                                    {
                                        Debug.Log(
                                        $"Delete Content with ContentId: {contentId} returned with message: {res3.Message}");
                                    });
                            });
                    });
            }
        }

        /// <summary>
        /// Only the receiving layer's id list and the source's sub-layer list change. No server
        /// items are deleted and no map objects are re-pointed.
        /// </summary>
        public void DeleteSubLayerAndMoveObjectsToNewLayer(IEditableDataSource dataSource, IEditableSublayer subLayerToDelete,
            IEditableSublayer subLayerToReceiveObjects) {
            subLayerToReceiveObjects.AddContent(subLayerToDelete.LayerContent, false);
            dataSource.RemoveSubLayer(subLayerToDelete);
        }

        /// <summary>
        /// The server deletes are chained: first the stored item, then the content, then a refetch
        /// of the list. The local removal below does not wait for them.
        /// </summary>
        private void DeleteDataSourceFromCloud(IEditableDataSource dataSource) {
            SessionManager.Instance.WebClient.DeleteCosmosItem(dataSource.ContentId, "DataSource", FileNameConstants.DataSourceFileName, (req, res) => {
                Debug.Log($"Delete DataSource {dataSource.Name} from Cosmos returned with message: {res?.Message}");

                SessionManager.Instance.WebClient.DeleteContent(dataSource.ContentId, (req2, res2) => {
                    Debug.Log($"Delete DataSource {dataSource.Name} from Content returned with message: {res2?.Message}");

                    GetDataSources();
                });
            });

            // Unloads the source's drawn data and removes it from both lists by ContentId. The
            // event then lets listeners drop it before the server confirms.
            var dSource = dataSource as DataSource;
            dSource.UnloadAllData();
            _dataSources.Remove(dSource);
            _dataSourcesDto.Remove(_dataSourcesDto.FirstOrDefault(d => d.ContentId.Equals(dataSource.ContentId)));
            OnDataSourcesUpdated?.Invoke(_dataSources);
        }

        #endregion

        #endregion

        #region Resource From URL

        private string GetFixedUrl(string url) {
            return url;
        }

        /// <summary>
        /// Downloads the image and makes a sprite from the whole texture, with its pivot at the
        /// centre and 100 pixels per unit. For example, 256×128 pixels gives 2.56×1.28 units.
        /// onComplete is invoked without a null check.
        /// </summary>
        public void GetResourceFromUrlAsSprite(string url, Action<Sprite> onComplete, Action onFailed, bool addCorsFix) {
            new HTTPRequest(new Uri(addCorsFix ? GetFixedUrl(url) : url),
                (request, response) => {
                    if (response.IsNonNullAndSuccess()) {
                        var myTexture = response.DataAsTexture2D;
                        Rect rect = new Rect(0f, 0f, myTexture.width, myTexture.height);
                        var spr = Sprite.Create(myTexture, rect, new Vector2(0.5f, 0.5f), 100);
                        onComplete.Invoke(spr);
                    }
                    else {
                        Debug.LogWarning("GetResourceFromUrlAsSprite: Failed downloading image. " + response.FormatMessage());
                        onFailed?.Invoke();
                    }
                }).Send();
        }

        /// <summary>
        /// The service answers with JSON whose result is a base64 image. That string is decoded to
        /// bytes and turned into a texture. A parse or decode failure is caught and reported
        /// through onFailed.
        /// </summary>
        public void GetThumbnailFromUrlAsSprite(string url, Action<Sprite> onComplete, Action onFailed, int resolution = 1024) {
            _client.GetThumbnailFromUrl(url, resolution,
                (request, response) => {
                    if (response.IsNonNullAndSuccess()) {
                        try {
                            string raw = JsonConvert.DeserializeObject<GetThumbnailAsStringModel>(response.DataAsText).result;
                            var texFromBytes = ImageUtils.LoadTextureFromBytes(Convert.FromBase64String(raw));
                
                            var spr = Sprite.Create(texFromBytes, new Rect(0f, 0f, texFromBytes.width, texFromBytes.height),
                                new Vector2(0.5f, 0.5f), 100);
                            onComplete.Invoke(spr);
                        }
                        catch (Exception e) {
                            Debug.LogWarning($"GetThumbnailFromUrlAsSprite: Failed parsing image. {e}");
                            onFailed?.Invoke();
                        }
                    }
                    else {
                        // Logs both the original URL and the client's cleaned version of it, so
                        // the two can be compared.
                        Debug.LogWarning("GetThumbnailFromUrlAsSprite: Failed downloading image\noriginal url: " + url + "\n\ncleaned url: " + _client.CleanUrl(url) + " \n\n" + response.FormatMessage());
                        onFailed?.Invoke();
                    }
                });
        }

        #endregion

        #region doc refs

        public delegate void OnGotContentPermissionsDelegate(bool success, IContentPermissions permissions);

        public void UploadDocumentAndCreateImageMapping(Guid docRefId, Guid referenceContentId, string referenceContentType,
            string referenceDataType, string referenceContentName, byte[] fileAsBytes, string fileName, string tag, string source,
            Action<bool> onSuccess) {
            // Creates the doc-ref content, uploads the file, then maps the blob URL to the
            // referenced content. Any failed step, including a null response, reports false.
            _client.CreateContent(docRefId, ContentTypeConstants.DocRef, (req, res) => {
                if (res != null && res.IsSuccess) {
                    _client.Upload(docRefId, fileAsBytes, fileName, (req2, res2) => {
                        if (res2 != null && res2.IsSuccess) {
                            // The upload response's result is the blob URL, which is stored in the
                            // mapping below.
                            var parsed = JsonConvert.DeserializeObject<UploadFileResponseModel>(res2.DataAsText);
                            var blobUrl = parsed.result;
                            _client.CreateAndUploadFileToContentMapping(docRefId, referenceContentType, referenceContentId,
                                referenceDataType, referenceContentName, fileName, blobUrl, tag,
                                source, (req3, res3) => {
                                    onSuccess?.Invoke(res3?.IsSuccess ?? false);
                                });
                        }
                        else {
                            onSuccess?.Invoke(false);
                        }
                    });
                }
                else {
                    onSuccess?.Invoke(false);
                }
            });
        }
        /// <summary>
        /// Looks up the provider by ContentId. It returns "N/A" when there is no match, which
        /// includes the time before the providers have loaded.
        /// </summary>
        public string GetDataProviderNameFromId(Guid contentId)
        {
            var provider = DataProviders.FirstOrDefault((x) => x.ContentId.Equals(contentId));
            if (provider != null)
            {
                return provider.Name;
            }
            return "N/A";
        }
        #endregion
    }
}
