/*
 * Manages the map's loaded content. It loads and unloads data sources and their sublayers, keeps
 * one DataTypeContent per DataType, and sums their map object counts, filter flags and override
 * flags into watchable values. Loading goes through ContentFactory and then records the loaded
 * sublayer ids in the user's LoadedDataSourcesSettings. LoadAndDrawLastUsedData reads those ids
 * back to reload the same sublayers once DataManager reports its sources. To attach a file to a
 * map object, each upload flow creates a content record, uploads the file and then maps it to the
 * map object; _uploadTarget and the WebGL file counters are shared by all flows, so only the
 * latest upload is tracked. It also fetches table attributes and preset color attribute values
 * through web requests, exports objects or layers as GeoJSON or shapefile links, deletes map
 * objects, and holds the view type used for screen-point selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Search;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.IO.LAS;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.ViewModes;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Table;
using Dorvorio.Startup;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using SubLayer = Dorvorio.Pres.Layers.SubLayer;
using MainCanvasUtility = Dorvorio.Pres.MonoBehaviours.UI.Canvases.MainCanvasUtility;

namespace Dorvorio.Core.Managers.AppManagers {
    /// <summary>
    /// All working state lives in instance fields. The upload, full-layer export and single-object
    /// export flows keep their in-progress state in shared fields, so starting a second flow of the
    /// same kind before the first ends overwrites the first one's state.
    /// </summary>
    public class ContentManager : Singleton<ContentManager> {
        #region Properties and fields

        /// <summary>
        /// Bound for resending failed preset color searches. The two search methods compare against
        /// it differently: GetColorAttributeValues can resend up to four times and
        /// GetColorAttrValForSingleMapObject up to three, as traced at their retry branches.
        /// </summary>
        private const int MaxRetries = 3;
        public static float UtmScaleFactor => 0.001f;
        public static int DepthScaleFactor => 3;
        /// <summary>
        /// Shrinks x and y by 0.001 and z by 0.003. A point at (1000, 2000, 1000) becomes (1, 2,
        /// 3), so depth is drawn three times as stretched as the horizontal axes.
        /// </summary>
        public static Vector3 Content3DScale => new Vector3(UtmScaleFactor, UtmScaleFactor, UtmScaleFactor * DepthScaleFactor);
        /// <summary>
        /// Raised by RemoveData and NotifyDataSourcesUpdated. LoadAndDrawData does not raise it, so
        /// callers that load data and need listeners refreshed must call NotifyDataSourcesUpdated
        /// themselves.
        /// </summary>
        public Action OnDataSourcesUpdated;
        /// <summary>
        /// Filled in the constructor in the order 2D map, 3D, globe; CurrentViewType points at one
        /// of these entries or is null.
        /// </summary>
        public readonly List<IViewType> ViewTypes = new List<IViewType>();
        /// <summary>
        /// Keyed by data source ContentId. It is set to true on load and false on removal, and
        /// entries are never deleted, so a removed source stays present with false.
        /// </summary>
        private readonly Dictionary<Guid, bool> _dataSourceStatus = new Dictionary<Guid, bool>();
        private readonly IDataSettings _dataSettings;
        private readonly IUserSettings _userSettings;
        /// <summary>
        /// A single instance that is changed in place and then assigned back to _userSettings after
        /// every load or removal, so the saved set of loaded sublayers follows what is on the map.
        /// </summary>
        private readonly ILoadedDataSourcesSettings _loadedDataSourcesSettings;
        /// <summary>
        /// Created lazily by EnsureDataType, with one entry per DataType. Every aggregate count and
        /// flag below is recomputed from the values of this dictionary.
        /// </summary>
        private readonly Dictionary<DataType, DataTypeContent> _dataTypeContent = new Dictionary<DataType, DataTypeContent>();
        private readonly GameObject _contentRoot;
        private readonly GameObject _2dRoot;
        private readonly GameObject _3dRoot;
        private readonly GameObject _globeRoot;
        public GameObject ContentRoot => _contentRoot;
        public IContentFactory ContentFactory { get; }
        public MapObjectContent CustomPolygonsContent {get; set;}
        public ToolsContent RulersContent {get; private set;}
        private readonly ViewMode2D _viewModeMap;
        private readonly ViewMode3D _viewModeUtm;
        private readonly ViewModeGlobe _viewModeGlobe;
        public IViewType CurrentViewType { get; private set; }
        public IEnumerable<DataType> LoadedDataTypes => _dataTypeContent.Keys;
        /// <summary>
        /// Unlike LoadedDataTypes, this skips data types whose content exists but currently holds
        /// no map objects.
        /// </summary>
        public IEnumerable<DataType> LoadedNonEmptyDataTypes => _dataTypeContent.Where(p => p.Value.HasMapObjects).Select(p => p.Key);
        public IEnumerable<DataTypeContent> AllDataTypeContents => _dataTypeContent.Values;
        public Action OnLoadedDataTypesUpdated;
        /// <summary>
        /// Kept in step with every registered map object sublayer through the handlers wired in
        /// MapObjectLayerAdded.
        /// </summary>
        public readonly WatchableList<IMapObjectIdentifier> AllLoadedMapObjects = new WatchableList<IMapObjectIdentifier>();
        public readonly IntWatchable TotalMapObjectCount = new IntWatchable();
        public readonly IntWatchable ActiveMapObjectCount = new IntWatchable();
        public readonly BoolWatchable AnyMapObjectFiltered = new BoolWatchable();
        /// <summary>
        /// Recomputed from all DataTypeContent entries whenever one of them changes its custom
        /// override state; ResetAllCustomVisibility also forces it to false.
        /// </summary>
        public readonly BoolWatchable HasOverriddenIsActive = new BoolWatchable(false);
        public Action OnMapObjectCollectionChanged { get; set; }
        public Action OnActiveMapObjectsChanged { get; set; }
        public Action OnAnyDataTypeContentHasMapObjectsChanged;
        public ClusterRenderer ClusterRenderer;
        private readonly bool _isInitialized;
        /// <summary>
        /// Read once, when the field initializer runs during construction, so a later change of
        /// tenant is not seen. Every upload mapping call in this class sends this captured value as
        /// the source.
        /// </summary>
        private readonly string _source = SessionManager.Instance.CurrentUserTenantName;
        /// <summary>
        /// Passed as the tag of every upload mapping except CPI logs, which use a local "cpi"
        /// constant. The CPI parse check in each upload path runs only when the tag it receives
        /// equals "cpi".
        /// </summary>
        private string tag = "";
        public Action<bool> OnGotTableAttribute { get; set; }
        public List<TableAttributesContent> TableAttributes { get; }

        /// <summary>
        /// Raised by FinishAttachment after every mapping attempt that got a response, whether the
        /// attachment succeeded or failed.
        /// </summary>
        public Action OnAttachedFileToMapObject;
        #endregion

        #region Init/reset
        /// <summary>
        /// Layer size limit for RefreshAndDrawFeatures: a sublayer of an unloaded source with 50
        /// objects is loaded automatically, one with 51 is not.
        /// </summary>
        private readonly int _autoLoadMaxContent = 50;

        /// <summary>
        /// TableAttributes must exist before GetTableAttributeFromCloud runs, because the response
        /// handler clears and refills that list. The view modes are built after the settings are
        /// read so the globe can take the theme.
        /// </summary>
        public ContentManager() {
            if (_isInitialized) {
                return;
            }

            var theme = ApplicationSettings.Theme;
            _userSettings = ApplicationSettings.UserSettings;
            _dataSettings = ApplicationSettings.DataSettings;
            _contentRoot = MakeMainRoot("ContentRoot");
            TableAttributes = new List<TableAttributesContent>();
            GetTableAttributeFromCloud();
            // When the user settings or their loaded-source section are missing, an empty settings
            // object is used, so the first load starts a fresh list.
            _loadedDataSourcesSettings = _userSettings?.LoadedDataSourcesSettings ?? new LoadedDataSourcesSettings();

            _viewModeMap = new ViewMode2D();
            _viewModeUtm = new ViewMode3D();
            _viewModeGlobe = new ViewModeGlobe(theme);

            ViewTypes.Add(_viewModeMap);
            ViewTypes.Add(_viewModeUtm);
            ViewTypes.Add(_viewModeGlobe);

            // Starts in the 2D map view. Only the Set*ViewMode methods change this afterwards;
            // camera view changes handled below do not touch it.
            CurrentViewType = _viewModeMap;

            // The subscription is made through CameraManager.OnInitialized, so the handler is
            // attached by that callback rather than straight away here.
            CameraManager.OnInitialized(() => {
                CameraManager.Instance.CurrentViewType.OnChanged += viewMode => {
                    if (viewMode != ViewType.Map) {
                        // Leaving the map view returns every main layer transform to the origin,
                        // so a pan offset applied in the map view does not carry into the 3D view.
                        foreach (var t in LayerManager.Instance.MainLayerTransforms.Values) {
                            t.position = Vector3.zero;
                        }
                    }

                    // Content is hidden in the globe and wellbore views and shown in all others.
                    _contentRoot.gameObject.SetActive(viewMode != ViewType.Globe && viewMode != ViewType.Wellbore);
                };
            });

            ContentFactory = new ContentFactory();

            DataManagerFactory.GetJallatorLicenceManager();
            _isInitialized = true;
        }

        /// <summary>
        /// The new object has no parent, so its local position and scale are also its world
        /// position and scale. The nested initializer sets properties on the object's existing
        /// transform.
        /// </summary>
        private GameObject MakeMainRoot(string name) {
            return new GameObject(name) {
                transform = {
                    localPosition = Vector3.zero,
                    localScale = Vector3.one
                }
            };
        }

        #endregion

        //---------------------------------------------------------------------

        private readonly Dictionary<HTTPRequest, int> _retryRequests = new Dictionary<HTTPRequest, int>();

        /// <summary>
        /// The handler is subscribed before GetDataSources is called, so the source list that the
        /// request produces reaches CheckIfPreviouslyLoaded. It is not removed here, so each later
        /// source update runs it again.
        /// </summary>
        public void LoadAndDrawLastUsedData() {
            Singleton<DataManager>.Instance.OnDataSourcesUpdated += CheckIfPreviouslyLoaded;
            Singleton<DataManager>.Instance.GetDataSources();

            // The custom polygon content has no data source; its sublayer is created directly with
            // the CustomPolygon data type.
            CustomPolygonsContent = new MapObjectContent("Custom polygons", null);
            CustomPolygonsContent.OverrideCreateSubLayer("Polygons", DataType.CustomPolygon);
            CustomPolygonsContent.Layer.Settings.LayerName = "Custom polygons";

            RulersContent = new ToolsContent("Rulers");
            // Tools are loaded one frame later rather than inline.
            InputHandler.Instance.CallNextFrame(() => ToolsManager.Instance.LoadTools(_dataSettings));
        }

        /// <summary>
        /// Map objects without a Reference, or whose override state is already None, are skipped.
        /// The flag is then cleared directly rather than recomputed from the DataTypeContent
        /// entries.
        /// </summary>
        public void ResetAllCustomVisibility() {
            foreach (var mapObject in AllLoadedMapObjects) {
                if (mapObject.Reference == null || mapObject.Reference.IsActiveOverrideState.Value == MapObject.OverrideStateType.None) {
                    continue;
                }
                
                mapObject.Reference.RefreshOverrideState(MapObject.OverrideStateType.None);
            }
            HasOverriddenIsActive.Value = false;
        }

        /// <summary>
        /// Reads the settings from _userSettings each time, not the cached
        /// _loadedDataSourcesSettings. A missing section or a missing dictionary means nothing is
        /// reloaded.
        /// </summary>
        private void CheckIfPreviouslyLoaded(IEnumerable<DataSource> sources) {
            var loadedSettings = _userSettings.LoadedDataSourcesSettings;
            if (loadedSettings == null || loadedSettings.LoadedDataSources == null) {
                return;
            }

            var loadedSources = loadedSettings.LoadedDataSources;

            foreach (var id in loadedSources.Keys) {
                foreach (var source in sources) {
                    if (!id.Equals(source.ContentId)) {
                        continue;
                    }

                    var layerIds = loadedSources[id];
                    // Keeps only sublayers that hold objects and were saved. With saved ids [L1,
                    // L2] and sublayers L1 (10 objects), L2 (0) and L3 (5), only L1 is loaded, and
                    // a source with no remaining match is skipped.
                    var sublayerIds = source.SubLayers.Where(x => x.NumberOfObjects > 0 && layerIds.Contains(x.ContentId)).ToList();

                    if (sublayerIds.Count > 0) {
                        LoadAndDrawData(source, sublayerIds);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or creates the content for the source through ContentFactory, loads the given
        /// sublayers, marks the source as loaded, and saves the sublayer ids into user settings.
        /// </summary>
        public void LoadAndDrawData(IEditableDataSource source, IEnumerable<IEditableSublayer> layers) {
            var content = ContentFactory.EnsureContent(source);
            content.LoadData(layers);
            _dataSourceStatus[source.ContentId] = true;

            // Runs after LoadData so the union in UpdateDataSourceModalSettings can include the
            // sublayers the source now reports as loaded.
            UpdateDataSourceModalSettings(source, layers);
        }

        private void UpdateDataSourceModalSettings(IEditableDataSource source, IEnumerable<IEditableSublayer> addedLayers) {
            // this is done after loading to be sure that only loaded data gets added in the model
            var ids = addedLayers.Union(source.LoadedSubLayers).Select(x => x.ContentId).ToList();

            // The whole id list for the source is replaced, not merged with what was saved before.
            if (_loadedDataSourcesSettings.LoadedDataSources.ContainsKey(source.ContentId)) {
                _loadedDataSourcesSettings.LoadedDataSources[source.ContentId] = ids;
            } else {
                _loadedDataSourcesSettings.LoadedDataSources.Add(source.ContentId, ids);
            }

            // The settings object is assigned back so the user settings see the update.
            _userSettings.LoadedDataSourcesSettings = _loadedDataSourcesSettings;
        }

        public void NotifyDataSourcesUpdated() {
            OnDataSourcesUpdated?.Invoke();
        }

        /// <summary>
        /// Unknown sources return early without changing status, settings or raising
        /// OnDataSourcesUpdated.
        /// </summary>
        public void RemoveData(Guid source) {
            var content = ContentFactory.GetContent(source);

            if (content == null) {
                return;
            }

            content.UnloadData();
            _dataSourceStatus[source] = false;
            // Removing the key means CheckIfPreviouslyLoaded will not bring this source back on
            // the next start.
            _loadedDataSourcesSettings.LoadedDataSources.Remove(source);
            _userSettings.LoadedDataSourcesSettings = _loadedDataSourcesSettings;

            OnDataSourcesUpdated?.Invoke();
        }

        /// <summary>
        /// Unloads some layers of a source by unloading it and loading the layers that stay.
        /// </summary>
        public void UnLoadData(IEditableDataSource source, IEnumerable<IEditableSublayer> layers) {
            // Taken before RemoveData so it reflects the layers loaded at call time. With A, B and
            // C loaded, unloading B leaves [A, C], which are reloaded after the full removal;
            // unloading all three leaves the source removed and its settings entry gone.
            var remaining = source.LoadedSubLayers.Except(layers).ToList();
            RemoveData(source.ContentId);

            if (remaining.Count > 0) {
                LoadAndDrawData(source, remaining);
            }
        }

        /// <summary>
        /// Does not create missing entries; EnsureDataType is the creating counterpart.
        /// </summary>
        public bool TryGetDataTypeContent(DataType dataType, out DataTypeContent dataTypeContent) {
            return _dataTypeContent.TryGetValue(dataType, out dataTypeContent);
        }

        /// <summary>
        /// Creates the content for a data type the first time it is asked for. All aggregate
        /// refresh and next-frame notification handlers are wired only then, so each
        /// DataTypeContent is subscribed once.
        /// </summary>
        public DataTypeContent EnsureDataType(DataType dataType) {
            if (!_dataTypeContent.TryGetValue(dataType, out var dataTypeContent)) {
                dataTypeContent = new DataTypeContent(dataType);
                //Refreshing map object counts
                dataTypeContent.OnMapObjectCollectionChanged += RefreshMapObjectCount;
                dataTypeContent.OnActiveMapObjectsChanged += RefreshActiveMapObjectCount;
                dataTypeContent.IsBeingFiltered.OnValueChanged += RefreshAnyMapObjectFiltered;

                // The collection and active-object events are forwarded through the Dirty*
                // helpers, which defer them to the next frame, while the counts above update at
                // once.
                dataTypeContent.OnMapObjectCollectionChanged += DirtyMapObjectCollection;
                dataTypeContent.OnActiveMapObjectsChanged += DirtyActiveMapObjects;
                dataTypeContent.IsBeingCustomOverridden.OnValueChanged += RefreshHasOverriddenIsActive;
                
                dataTypeContent.HasMapObjects.OnValueChanged += () => {
                    OnAnyDataTypeContentHasMapObjectsChanged?.Invoke();
                };

                _dataTypeContent.Add(dataType, dataTypeContent);
                // Raised only when a new data type is added, never for an existing one.
                OnLoadedDataTypesUpdated?.Invoke();
            }

            return dataTypeContent;
        }

        /// <summary>
        /// Adds the sublayer to its data type content and mirrors its object additions and removals
        /// into AllLoadedMapObjects, starting with the objects it already holds.
        /// </summary>
        public void MapObjectLayerAdded(MapObjectSubLayer layer) {
            EnsureDataType(layer.DataType).AddLayer(layer);

            // Method group delegates on the same list instance compare equal, which is what lets
            // OnRemoveLayer remove these same handlers later.
            layer.OnMapObjectsAdded += AllLoadedMapObjects.AddRange;
            layer.OnMapObjectsRemoved += AllLoadedMapObjects.RemoveRange;
            AllLoadedMapObjects.AddRange(layer.MapObjects);
            // Both making the layer inactive by override and deleting it detach the mirroring and
            // take its current objects out of AllLoadedMapObjects.
            layer.OnOverrideInactive += OnRemoveLayer;
            layer.OnDeleting += OnRemoveLayer;
            return;

            void OnRemoveLayer() {
                layer.OnMapObjectsAdded -= AllLoadedMapObjects.AddRange;
                layer.OnMapObjectsRemoved -= AllLoadedMapObjects.RemoveRange;
                AllLoadedMapObjects.RemoveRange(layer.MapObjects);
            }
        }

        /// <summary>
        /// Defers the public event to the next frame, queued under a fixed id string.
        /// </summary>
        private void DirtyMapObjectCollection() {
            InputHandler.Instance.CallNextFrameId("OnMapObjectCollectionChanged",
                () => OnMapObjectCollectionChanged?.Invoke());
        }

        private void DirtyActiveMapObjects() {
            InputHandler.Instance.CallNextFrameId("OnActiveMapObjectsChanged", () => OnActiveMapObjectsChanged?.Invoke());
        }

        /// <summary>
        /// Sums over every data type; contents holding 10 and 5 objects give 15.
        /// </summary>
        private void RefreshMapObjectCount() {
            TotalMapObjectCount.Value =
                AllDataTypeContents
                    .Select(c => c.MapObjectCount)
                    .Sum();
        }

        private void RefreshActiveMapObjectCount() {
            ActiveMapObjectCount.Value =
                AllDataTypeContents
                    .Select(c => c.ActiveMapObjectCount)
                    .Sum();
        }

        /// <summary>
        /// True when at least one data type content is being filtered, false when none is or none
        /// exists.
        /// </summary>
        private void RefreshAnyMapObjectFiltered() {
            AnyMapObjectFiltered.Value =
                AllDataTypeContents
                    .Any(c => c.IsBeingFiltered);
        }

        private void RefreshHasOverriddenIsActive() {
            HasOverriddenIsActive.Value = _dataTypeContent.Values.Any(c => c.IsBeingCustomOverridden);
        }

        /// <summary>
        /// Resolves the target sublayer once and then moves each listed map object into it.
        /// </summary>
        public void SetMapObjectLayer(IEnumerable<Guid> mapObjectIds, IEditableSublayer newLayer) {
            var targetLayer = ContentFactory.GetMapObjectSubLayerFromId(newLayer.ContentId);

            foreach (var mapObjectId in mapObjectIds) {
                ContentFactory.FindMapObject(mapObjectId).SetLayer(targetLayer);
            }
        }

        /// <summary>
        /// Requests every stored item of type "TableAttributes"; GotTableAttributes handles the
        /// reply.
        /// </summary>
        private void GetTableAttributeFromCloud() {
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType("TableAttributes", GotTableAttributes);
        }

        private void GotTableAttributes(HTTPRequest req, HTTPResponse res) {
            if (res.IsNonNullAndSuccess()) {
                // The envelope is parsed first and its result field is then parsed again as the
                // list of table attribute contents.
                var response = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                var tableAttributeContents = JsonConvert.DeserializeObject<List<TableAttributesContent>>(response.result.ToString());

                // A null or empty list leaves the previous TableAttributes untouched, because
                // Clear only runs after this check.
                if (tableAttributeContents == null || tableAttributeContents.Any() == false) {
                    Debug.LogError("No Table attributes available");
                    OnGotTableAttribute?.Invoke(false);
                    return;
                }

                TableAttributes.Clear();

                foreach (var taContent in tableAttributeContents) {
                    // Entries of this content type are dropped and never reach TableAttributes.
                    if (taContent.TableContentType == "NpdInactiveLicence") {
                        continue;
                    }

                    // Renamed in place, so lookups must use "NpdProspect".
                    // IsTableAttributeAvailable with DataType.Prospect and "NpdProspect" matches
                    // such an entry, while "Prospect" no longer does.
                    if (taContent.TableContentType == "Prospect") {
                        taContent.TableContentType = "NpdProspect";
                    }

                    if (taContent.TableContentType == "NpdWellbore") {
                        foreach (var npdWellbore in taContent.Attributes) {
                            foreach (var column in npdWellbore.Columns) {
                                if (column == "EntryDateGis") {
                                    // The break is required: removing from Columns while its
                                    // foreach is running would make the next step of that loop
                                    // throw. Only the first "EntryDateGis" in each attribute is
                                    // removed.
                                    npdWellbore.Columns.Remove(column);
                                    break;
                                }
                            }
                        }
                    }

                    TableAttributes.Add(taContent);
                }

                // Reports true even when every received entry was filtered out and the list ended
                // up empty.
                OnGotTableAttribute?.Invoke(true);
            } else {
                Debug.LogError(res.FormatMessage());
                OnGotTableAttribute?.Invoke(false);
            }
        }

        /// <summary>
        /// Compares the enum's name with TableDataType and the given string with TableContentType;
        /// both must match one entry.
        /// </summary>
        public bool IsTableAttributeAvailable(DataType dataType, string contentType) {
            return TableAttributes.Any(x => x.TableDataType == dataType.ToString() && x.TableContentType == contentType);
        }

        private BrowserBridge _browserBridge;
        /// <summary>
        /// Looked up with FindObjectOfType on first use and cached. While none is found the field
        /// stays null and the search runs again on the next access.
        /// </summary>
        private BrowserBridge BrowserBridge => _browserBridge ?? (_browserBridge = GameObject.FindObjectOfType<BrowserBridge>());

        /// <summary>
        /// The map object whose upload is in progress. SetUploadTarget finishes it before any
        /// replacement.
        /// </summary>
        private MapObject _uploadTarget;
        private Action<byte[], string> _onFileImported;
        /// <summary>
        /// Total files the browser reports for a WebGL batch, and how many have been handled so
        /// far; OnSelectedFileWebGl resets the batch when the two match.
        /// </summary>
        private int _numberOfFilesToLoad;
        private int _numberOfFilesLoaded;

        /// <summary>
        /// Arms both file paths: the browser bridge handler for files delivered as bytes, and
        /// UploadManager's picker for files delivered as a path. Whichever delivers first drives
        /// the upload.
        /// </summary>
        public void UploadImage(MapObject mapObject, Action onCancel) {
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;
            SetUploadTarget(mapObject);
            mapObject.IsUploadingImage.Value = true;

            BrowserBridge.OnGotNumberOfFiles += SetNumberOfFiles;
            SetFileImportedHandler((bytes, fileName) => { OnSelectedFileWebGl(bytes, fileName, tag, _source, mapObject); });

            UploadManager.Instance.FindImageToUpload((cancelled, path) => { OnSelectedFile(cancelled, path, tag, _source, onCancel, null, mapObject); });
        }

        /// <summary>
        /// Standalone flow that does not set an upload target or upload flags. It creates a DocRef
        /// content record, uploads the file from disk, then maps the blob to the selected item and
        /// passes the mapping response to the callback.
        /// </summary>
        public void UploadFileViaImportModal(string filePath, CosmosItem mapObjectSelected, Action<HTTPRequest, HTTPResponse> callback) {
            var attachmentContentId = Guid.NewGuid();

            SessionManager.Instance.WebClient.CreateContent(attachmentContentId, ContentTypeConstants.DocRef, (request, response) => {
                if (response.IsNonNullAndSuccess()) {
                    SessionManager.Instance.WebClient.Upload(attachmentContentId, filePath, (req, res) => {
                        // A failed upload deletes the content record created just before, so no
                        // empty record is left; the callback is not invoked on this path.
                        if (res.IsSuccess == false) {
                            SessionManager.Instance.WebClient.DeleteContent(attachmentContentId, (req2, res2) => {
                                if (res2.IsSuccess) {
                                    PlatformSpecificCodeSwitcher.Log($"Deleted Content with Id: {attachmentContentId} since upload failed.", false);
                                }
                            });

                            Debug.LogError("Failed to upload file to blob " + res.FormatMessage());
                            return;
                        }

                        // The upload response carries the blob id, which the mapping call then
                        // links to the attachment content id.
                        var blobId = JsonConvert.DeserializeObject<CreateUploadResponseModel>(res.DataAsText).result;
                        SessionManager.Instance.WebClient.CreateAndUploadFileToContentMapping(attachmentContentId, mapObjectSelected.ContentType,
                            mapObjectSelected.ContentId.ToGuid(), mapObjectSelected.DataType.ToString(), mapObjectSelected.Name, Path.GetFileName(filePath),
                            blobId, tag, _source, (c, d) => { callback?.Invoke(c, d); });
                    });
                } else {
                    Debug.LogError("Failed creating content. " + response.FormatMessage());
                }
            });
        }

        /// <summary>
        /// Like UploadFile, but the file path is given directly instead of coming from a picker.
        /// The browser handlers are still armed for byte-delivered files.
        /// </summary>
        public void UploadFileViaDeeplink(FileSection fileSection, MapObject mapObject, string path) {
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;

            SetUploadTarget(mapObject);

            switch (fileSection) {
                case FileSection.Document:
                    mapObject.IsUploadingDocument.Value = true;
                    break;
                case FileSection.DataFile:
                    mapObject.IsUploadingData.Value = true;
                    break;
                case FileSection.Image:
                    mapObject.IsUploadingImage.Value = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileSection), fileSection, null);
            }

            BrowserBridge.OnGotNumberOfFiles += SetNumberOfFiles;
            SetFileImportedHandler((byte[] fileData, string a) => { OnSelectedFileWebGl(fileData, a, tag, _source, mapObject); });
            // Passing null as existing names means the name is only checked against whatever
            // GetUniqueName uses on its own.
            var fileName = UploadManager.GetUniqueName(Path.GetFileName(path), null);

            if (tag.Equals("cpi")) {
                if (CanParseSelectedCpi(path) == false) {
                    return;
                }
            }

            var newFileId = Guid.NewGuid();

            SessionManager.Instance.WebClient.CreateContent(newFileId, ContentTypeConstants.DocRef, (request, response) => {
                if (response.IsNonNullAndSuccess()) {
                    SessionManager.Instance.WebClient.Upload(newFileId, path, (req, res) => { OnMediaUploadedComplete(req, res, newFileId, fileName, tag, _source, mapObject); });
                } else {
                    Debug.LogError("Failed creating content. " + response.FormatMessage());
                }
            });
        }

        /// <summary>
        /// Sets the upload flag matching the section; an unknown section throws before any handler
        /// is attached. Both the browser bridge handler and the file picker are then armed, the
        /// picker limited to the supported file types.
        /// </summary>
        public void UploadFile(MapObject mapObject, FileSection fileSection, string[] supportedFileTypes, string[] existingNames) {
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;

            SetUploadTarget(mapObject);

            switch (fileSection) {
                case FileSection.Document:
                    mapObject.IsUploadingDocument.Value = true;
                    break;
                case FileSection.DataFile:
                    mapObject.IsUploadingData.Value = true;
                    break;
                case FileSection.Image:
                    mapObject.IsUploadingImage.Value = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileSection), fileSection, null);
            }

            BrowserBridge.OnGotNumberOfFiles += SetNumberOfFiles;
            SetFileImportedHandler((fileData, fileName) => { OnSelectedFileWebGl(fileData, fileName, tag, _source, mapObject); });

            UploadManager.Instance.FindFileToUpload(supportedFileTypes,
                (cancelled, path) => { OnSelectedFile(cancelled, path, tag, _source, null, existingNames, mapObject); });
        }

        /// <summary>
        /// Attaches a URL or path as a DocumentReference without uploading any file bytes.
        /// </summary>
        public void CreateAndUploadDocumentReferenceFromUrlOrPath(string path,
                                                                  string fileName,
                                                                  MapObject mapObject,
                                                                  FileSection fileSection) {
            SetUploadTarget(mapObject);

            switch (fileSection) {
                case FileSection.Document:
                    mapObject.IsUploadingDocument.Value = true;
                    break;
                case FileSection.DataFile:
                    mapObject.IsUploadingData.Value = true;
                    break;
                case FileSection.Image:
                    mapObject.IsUploadingImage.Value = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileSection), fileSection, null);
            }

            var id = Guid.NewGuid();
            const string type = "DocumentReference";

            SessionManager.Instance.WebClient.CreateContent(id, type, (request, response) => {
                if (response.IsNonNullAndSuccess()) {
                    // The path goes in the argument slot where the other flows pass the blob id
                    // returned by Upload, so the mapping refers to the path or URL itself.
                    SessionManager.Instance.WebClient.CreateAndUploadFileToContentMapping(id, mapObject.ContentType, mapObject.ContentId, mapObject.DataType.ToString(),
                        mapObject.Name.Value, fileName, path, tag, _source,
                        (req2, res2) => { FinishAttachment(mapObject, res2.IsNonNullAndSuccess(), fileName); });
                } else {
                    Debug.LogError("Failed CreateAndUploadDocumentReferenceFromUrlOrPath. " + path);
                    ClearUploadTarget();
                }
            });
        }

        /// <summary>
        /// The local "cpi" tag shadows the tag field for this flow, so both the byte path and the
        /// disk path run the CPI parse check before uploading.
        /// </summary>
        public void UploadCpiLog(MapObject mapObject, Action onCancel, string[] existingNames) {
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;

            SetUploadTarget(mapObject);

            const string tag = "cpi";
            BrowserBridge.OnGotNumberOfFiles += SetNumberOfFiles;
            SetFileImportedHandler((fileData, fileName) => {
                // Byte-delivered files get a unique name against existingNames here; in the disk
                // path OnSelectedFile does the same.
                OnSelectedFileWebGl(fileData, UploadManager.GetUniqueName(fileName, existingNames), tag, _source, mapObject);
            });
            UploadManager.Instance.FindCpiLogToUpload((cancelled, path) => { OnSelectedFile(cancelled, path, tag, _source, onCancel, existingNames, mapObject); });
        }

        /// <summary>
        /// Called by the browser bridge with the file count of a WebGL batch before the files
        /// arrive.
        /// </summary>
        private void SetNumberOfFiles(int obj) { _numberOfFilesToLoad = obj; }

        /// <summary>
        /// Replaces the browser file handler, so only the latest upload receives imported files.
        /// </summary>
        private void SetFileImportedHandler(Action<byte[], string> handler) {
            // Removing the previous delegate first keeps a single subscriber; removing a null
            // delegate leaves the event unchanged.
            BrowserBridge.OnFileImported -= _onFileImported;
            _onFileImported = handler;
            BrowserBridge.OnFileImported += _onFileImported;
        }

        /// <summary>
        /// A cancel clears the upload target and runs onCancel. Otherwise the file name is made
        /// unique, CPI files are checked, and then the create-content, upload and mapping chain
        /// starts.
        /// </summary>
        private void OnSelectedFile(bool canceled, string path, string tag, string source, Action onCancel, string[] existingFileNames, MapObject mapObject) {
            if (canceled) {
                ClearUploadTarget();

                if (onCancel != null) {
                    onCancel();
                }

                return;
            }

            var fileName = UploadManager.GetUniqueName(Path.GetFileName(path), existingFileNames);

            if (tag.Equals("cpi")) {
                // When the CPI parse check fails, onCancel runs and nothing is uploaded.
                if (CanParseSelectedCpi(path) == false) {
                    if (onCancel != null) {
                        onCancel();
                    }

                    return;
                }
            }

            var newFileId = Guid.NewGuid();

            SessionManager.Instance.WebClient.CreateContent(newFileId, ContentTypeConstants.DocRef, (request, response) => {
                if (response.IsNonNullAndSuccess()) {
                    SessionManager.Instance.WebClient.Upload(newFileId, path, (req, res) => { OnMediaUploadedComplete(req, res, newFileId, fileName, tag, source, mapObject); });
                } else {
                    Debug.LogError("Failed creating content. " + response.FormatMessage());
                }
            });
        }

        /// <summary>
        /// Handles one file of a WebGL batch. The counter rises before the CPI check, so a rejected
        /// file still counts toward the batch total.
        /// </summary>
        private void OnSelectedFileWebGl(byte[] fileData, string filename, string tag, string source, MapObject mapObject) {
            _numberOfFilesLoaded++;

            if (tag.Equals("cpi")) {
                if (CanParseSelectedCpi(fileData) == false) {
                    // A rejected CPI file resets the whole batch: the counters, both browser
                    // handlers and the upload target.
                    Reset();

                    return;
                }
            }

            var newFileId = Guid.NewGuid();

            // Errors from creating the content record are not logged on this path; the upload
            // simply does not start.
            SessionManager.Instance.WebClient.CreateContent(newFileId, ContentTypeConstants.DocRef, (request, response) => {
                if (response.IsNonNullAndSuccess()) {
                    SessionManager.Instance.WebClient.Upload(newFileId, fileData, filename, (res, req) => { OnMediaUploadedComplete(res, req, newFileId, filename, tag, source, mapObject); });
                }
            });

            // With a batch of 3, the third file makes loaded equal to expected and detaches the
            // handlers. Reset runs right after the upload requests are started, not after they
            // complete.
            if (_numberOfFilesLoaded == _numberOfFilesToLoad) {
                Reset();
            }
        }

        /// <summary>
        /// Accepts the file only if it loads from disk and a CpiLogRaw can be built from its
        /// wellbore name, null values, units, values and depth unit system; any exception counts as
        /// not parseable.
        /// </summary>
        private bool CanParseSelectedCpi(string path) {
            try {
                var fileDev = new LogIoDev();
                var log = fileDev.LoadFromDisk(path);
                var globalWellboreId = log.WellboreName;

                new CpiLogRaw(Path.GetFileName(path), globalWellboreId, log.NullValues, log.Units, log.Values, log.DepthUnitSystem);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and treats any exception from LoadCpiRawLogFromText as not
        /// parseable.
        /// </summary>
        private bool CanParseSelectedCpi(byte[] bytes) {
            try {
                var wellLogManager = DataManagerFactory.GetWellLogManager();
                var text = System.Text.Encoding.UTF8.GetString(bytes);
                wellLogManager.LoadCpiRawLogFromText(text);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        private void OnMediaUploadedComplete(HTTPRequest req, HTTPResponse res, Guid newFileId, string fileName, string tag, string source, MapObject mapObject) {
            if (res.IsSuccess) {
                // On success the blob id from the upload response is mapped to the map object, and
                // FinishAttachment reports the result.
                var blobId = JsonConvert.DeserializeObject<CreateUploadResponseModel>(res.DataAsText).result;
                // Both the mapping and the notification use the mapObject argument.
                SessionManager.Instance.WebClient.CreateAndUploadFileToContentMapping(newFileId, mapObject.ContentType,
                    mapObject.ContentId, mapObject.DataType.ToString(), mapObject.Name.Value,
                    fileName, blobId, tag, source, (req2, res2) => { FinishAttachment(mapObject, res2.IsNonNullAndSuccess(), fileName); });
            } else {
                // A failed upload deletes the content record created for it and clears the upload
                // target without showing a notification.
                SessionManager.Instance.WebClient.DeleteContent(newFileId, (req2, res2) => {
                    if (res2.IsSuccess) {
                        PlatformSpecificCodeSwitcher.Log($"Deleted Content with Id: {newFileId} since upload failed.", false);
                    }
                });

                ClearUploadTarget();
            }
        }

        /// <summary>
        /// Shows a success or failure popup, raises OnAttachedFileToMapObject, then clears the
        /// upload target.
        /// </summary>
        private void FinishAttachment(MapObject mapObject, bool attachSuccess, string fileName) {
            UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage(attachSuccess
                ? $"Attached file to {mapObject}:\n{fileName}"
                : $"Failed to attach file to {mapObject}:\n{fileName}", MainCanvasUtility.ActionType.None);

            OnAttachedFileToMapObject?.Invoke();

            ClearUploadTarget();
        }

        private void ClearUploadTarget() {
            SetUploadTarget(null);
        }

        /// <summary>
        /// FinishUpload is called on the previous target before it is replaced, also when the new
        /// target is null, so a new upload ends any earlier one still marked as running.
        /// </summary>
        private void SetUploadTarget(MapObject mapObject) {
            if (_uploadTarget != null) {
                _uploadTarget.FinishUpload();
                Debug.Log($"Finished uploading for: {_uploadTarget}");
            }

            _uploadTarget = mapObject;
        }

        /// <summary>
        /// Clears the batch counters and the upload target, and detaches the file-count and file
        /// handlers.
        /// </summary>
        private void Reset() {
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;
            BrowserBridge.OnGotNumberOfFiles -= SetNumberOfFiles;
            BrowserBridge.OnFileImported -= _onFileImported;
            _onFileImported = null;
            ClearUploadTarget();
        }

        /// <summary>
        /// Sends all object ids in one request for a shapefile download URL and opens the URL it
        /// returns. Parsing errors are logged and not rethrown.
        /// </summary>
        public void ExportMapObjectApi(List<MapObject> mapObjects, string fileName) {
            PlatformSpecificCodeSwitcher.Log("ExportSingleContentApi", false);
            var mapObjectIds = mapObjects.Select(x => x.ContentId).ToList();

            SessionManager.Instance.WebClient.GetShapefileDownloadUrl(mapObjectIds, fileName, (req, res) => {
                PlatformSpecificCodeSwitcher.Log($"ExportMapObjectApi GetContent HTTPResponse success: {res?.IsSuccess}\n{res?.DataAsText}", false);

                if (res != null) {
                    if (res.IsSuccess) {
                        try {
                            var response = JsonConvert.DeserializeObject<GetDownloadUrlModel>(res.DataAsText);
                            var url = response.result;
                            PlatformSpecificCodeSwitcher.OpenUrl(url);
                        } catch (Exception e) {
                            PlatformSpecificCodeSwitcher.Log(e.Message, false);
                        }
                    } else {
                        Debug.LogError("ExportMapObjectApi failed with status: " + res.FormatMessage());
                    }
                } else {
                    Debug.LogError("ExportMapObjectApi failed with status: " + res.FormatMessage());
                }
            });
        }

        /// <summary>
        /// Fetches the content record and, for each file named rawdata.json in any letter case,
        /// downloads it and saves the JSON as "&lt;map object name&gt;.geojson".
        /// </summary>
        public void ExportSingleContentFileBrowser(MapObject mapObject) {
            PlatformSpecificCodeSwitcher.Log("ExportSingleContentFileBrowser", false);

            SessionManager.Instance.WebClient.GetContent(mapObject.ContentId, (req, res) => {
                PlatformSpecificCodeSwitcher.Log($"ExportSingleContentFileBrowser GetContent HTTPResponse success: {res?.IsSuccess}\n{res?.DataAsText}", false);
                if (res.IsNonNullAndSuccess()) {
                    PlatformSpecificCodeSwitcher.Log("ExportSingleContentFileBrowser pre GetSingleContentModel", false);
                    var response = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    PlatformSpecificCodeSwitcher.Log("ExportSingleContentFileBrowser GetSingleContentModel success", false);

                    if (response.success) {
                        foreach (var file in response.result.files) {
                            if (!file.fileName.ToLower().Equals("rawdata.json")) {
                                continue;
                            }

                            var url = file.url;

                            SessionManager.Instance.WebClient.GetContentFromUrl(url, (req2, res2) => {
                                PlatformSpecificCodeSwitcher.Log("ExportSingleContentFileBrowser GetContentFromUrl", false);

                                if (res2.IsNonNullAndSuccess()) {
                                    var jsonFile = JsonConvert.DeserializeObject<JObject>(res2.DataAsText);
                                    PlatformSpecificCodeSwitcher.Log($"ExportSingleContentFileBrowser JsonConvert.DeserializeObject\n{jsonFile}", false);

                                    PlatformSpecificCodeSwitcher.SaveJsonFileToDisk($"{mapObject.Name}.geojson", jsonFile);
                                }
                            });
                        }
                    }
                }
            });
        }

        public void ExportLayerFileBrowser(SubLayer layer) {
            IEditableSublayer sublayer = null;

            foreach (var dataSource in Singleton<DataManager>.Instance.DataSources) {
                foreach (var sub in dataSource.SubLayers) {
                    // The loop keeps scanning after a match, so when several sources hold the same
                    // sublayer id, the last one found is used.
                    if (sub.ContentId.Equals(layer.ContentId)) {
                        sublayer = sub;
                    }
                }
            }

            if (sublayer == null) {
                return;
            }

            // Exports the layer from its stored item list in one request, parses it as features,
            // and saves them as "<layer name>.geojson".
            SessionManager.Instance.WebClient.GetListCosmosItems(sublayer.LayerContent, (req, res) => {
                if (res.IsNonNullAndSuccess()) {
                    var response = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                    var item = JsonConvert.DeserializeObject<Feature[]>(response.result.ToString());
                    var fc = new FeatureCollection(item.ToList());
                    PlatformSpecificCodeSwitcher.SaveJsonFileToDisk(layer.Name + ".geojson", fc);
                }
            });
        }

        /// <summary>
        /// Downloads each object of the layer separately and collects the features. The counters,
        /// list and name are shared fields, so a second call resets them for the new export.
        /// </summary>
        public void ExportLayerFullFileBrowser(SubLayer layer) {
            _numberOfObjectsToExport = 0;
            _numberOfObjectsDownloaded = 0;
            _exportObjects = new List<Feature>();
            _exportName = layer.Name;
            IEditableSublayer sublayer = null;

            foreach (var dataSource in Singleton<DataManager>.Instance.DataSources) {
                foreach (var sub in dataSource.SubLayers) {
                    if (sub.ContentId.Equals(layer.ContentId)) {
                        sublayer = sub;
                    }
                }
            }

            if (sublayer == null) {
                return;
            }

            // With an empty layer the total is 0 and no request starts, so TryExport is never
            // called and no file is written.
            _numberOfObjectsToExport = sublayer.LayerContent.Count;

            // TryExport runs once for each object's result, null included, and unsubscribes itself
            // after saving.
            OnGotFeature += TryExport;

            foreach (var id in sublayer.LayerContent) {
                GetFeature(id);
            }
        }

        private void TryExport(Feature f) {
            if (f != null) {
                _exportObjects.Add(f);
            }

            // The downloaded count rises when each object's requests have ended, whether they
            // failed or not. The file may therefore hold fewer features than the layer.
            if (_numberOfObjectsDownloaded.Equals(_numberOfObjectsToExport)) {
                var path = _exportName + ".geojson";
                var fc = new FeatureCollection(_exportObjects);

                PlatformSpecificCodeSwitcher.SaveJsonFileToDisk(path, fc);
                OnGotFeature -= TryExport;
            }
        }

        private event Action<Feature> OnGotFeature;
        /// <summary>
        /// Gets the download URL of the object's raw data file, then its content. Every ending path
        /// raises OnGotFeature exactly once, with null on failure.
        /// </summary>
        private void GetFeature(Guid contentId) {
            SessionManager.Instance.WebClient.GetDownloadUrl(contentId, FileNameConstants.RawDataFileName, (req, res) => {
                if (res.IsNonNullAndSuccess()) {
                    var response = JsonConvert.DeserializeObject<GetDownloadUrlModel>(res.DataAsText);
                    var url = response.result;

                    SessionManager.Instance.WebClient.GetContentFromUrl(url, (req2, res2) => {
                        // The counter rises before OnGotFeature is raised, so TryExport sees the
                        // count that includes this object. With 3 objects, the third completion
                        // makes 3 equal 3 and triggers the save.
                        _numberOfObjectsDownloaded++;

                        if (res2.IsNonNullAndSuccess()) {
                            var item = JsonConvert.DeserializeObject<Feature>(res2.DataAsText);
                            OnGotFeature?.Invoke(item);
                        } else {
                            OnGotFeature?.Invoke(null);
                        }
                    });
                } else {
                    // A failed URL request still counts as done, so the export can reach its
                    // total.
                    _numberOfObjectsDownloaded++;
                    OnGotFeature?.Invoke(null);
                }
            });
        }

        /// <summary>
        /// Opens the URL of every raw data file of the object instead of saving it.
        /// </summary>
        public void ExportContent(MapObject mapObject) {
            SessionManager.Instance.WebClient.GetContent(mapObject.ContentId, (req, res) => {
                if (res.IsNonNullAndSuccess()) {
                    var response = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);

                    if (response.success) {
                        foreach (var file in response.result.files) {
                            if (!file.fileName.ToLower().Equals("rawdata.json")) {
                                continue;
                            }
                            PlatformSpecificCodeSwitcher.OpenUrl(file.url);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The folder picker callback only receives the cancel flag and path, so the object's id
        /// and type are kept in fields until it returns.
        /// </summary>
        public void ExportMapObject(MapObject mapObject) {
            _exportMapObjectId = mapObject.ContentId;
            _exportMapObjectDataType = mapObject.DataType;
            UploadManager.Instance.OpenFolderInFileBrowser(OnGotExportFolder);
        }

        /// <summary>
        /// Only WellboreMesh objects are exported, through ProspectManager; any other type leaves
        /// the chosen folder unused.
        /// </summary>
        private void OnGotExportFolder(bool canceled, string path) {
            if (canceled) {
                _exportMapObjectId = Guid.Empty;
                return;
            }

            if (_exportMapObjectDataType == DataType.WellboreMesh) {
                DataManagerFactory.GetProspectManager().Export(path, new List<Guid> {_exportMapObjectId});
                // Opens the folder with explorer.exe, which exists on Windows.
                System.Diagnostics.Process.Start("explorer.exe", path);
            }
        }

        public void DeleteContent(MapObject mapObject) {
            DeleteContent(new[] {mapObject});
        }

        /// <summary>
        /// Server deletion runs only for WellboreMesh objects (through ProspectManager) and
        /// Application objects (through ApplicationManager), with their results ignored. Every
        /// object, of any type, is removed from DataManager's sublayer and from its own layer, and
        /// finally from search.
        /// </summary>
        public void DeleteContent(IEnumerable<MapObject> mapObjectsToDelete) {
            // An array passed in is reused as is; any other sequence is enumerated once here, so
            // the later passes do not enumerate the input again.
            var mapObjectsArray = mapObjectsToDelete as MapObject[] ?? mapObjectsToDelete.ToArray();
            var mapObjectsWithContentToDelete = mapObjectsArray.Where(x => x.DataType.Equals(DataType.WellboreMesh)).Select(x => x.ContentId).ToList();
            var applicationsToDelete = mapObjectsArray.Where(x => x.DataType.Equals(DataType.Application)).Select(x => x.ContentId).ToList();

            if (mapObjectsWithContentToDelete.Count > 0) {
                DataManagerFactory.GetProspectManager().DeleteMultiple(mapObjectsWithContentToDelete, (success, message) => { });
            }

            if (applicationsToDelete.Count > 0) {
                DataManagerFactory.GetApplicationManager().DeleteMultiple(applicationsToDelete, (success, message) => { });
            }

            foreach (var mapObject in mapObjectsArray) {
                // Each object's Layer must be a MapObjectSubLayer, or the cast on the next line
                // throws InvalidCastException.
                Singleton<DataManager>.Instance.DeleteItemFromSublayer(mapObject.ContentId);
                ((MapObjectSubLayer) mapObject.Layer).RemoveAndDeleteMapObjects(new[] { mapObject });
            }

            // Search keys are removed in one call and only when there was anything to delete.
            if (mapObjectsArray.Length > 0) {
                SearchManager.GetManager().RemoveKeys(mapObjectsArray);
            }
        }

        /// <summary>
        /// Removes the object from its layer only; no server or DataManager deletion happens here.
        /// </summary>
        public void DeleteMapObjectFromId(Guid id) {
            var mapObject = ContentFactory.FindMapObject(id);
            ((MapObjectSubLayer) mapObject.Layer).RemoveAndDeleteMapObjects(new[] { mapObject });
        }

        /// <summary>
        /// Only raises the IsRemoved flag and leaves layer membership unchanged.
        /// </summary>
        private void DeleteMapObject(MapObject mapObject) {
            mapObject.IsRemoved.Value = true;
        }

        /// <summary>
        /// Instantiates the cluster prefab beside the cluster controller under the controller's
        /// parent.
        /// </summary>
        public void InitClusters() {
            var prefabContainer = GameObject.FindObjectOfType<PrefabContainer>();
            ClusterRenderer = GameObject.Instantiate(prefabContainer.ModelContainer.ClusterPrefab,
                    UiManager.Instance.Canvases.MainCanvas.ClusterController.transform.parent)
                .Init();
            ClusterRenderer.gameObject.name = "ClusterManager";
            // Index 1 makes it the second child of that parent; in Unity UI, later siblings draw
            // over earlier ones.
            ClusterRenderer.transform.SetSiblingIndex(1);
        }

        /// <summary>
        /// If the source already has content, the sublayer is linked into its main layer when
        /// missing and the features are created or updated in place. Otherwise the whole sublayer
        /// is loaded only if it holds at most _autoLoadMaxContent objects.
        /// </summary>
        public void RefreshAndDrawFeatures(IEnumerable<Feature> features, IEditableDataSource dataSource, IEditableSublayer layer) {
            // The content's Layer must be a MapObjectMainLayer and the content an AbstractContent;
            // otherwise the casts below give null and the calls throw.
            if (ContentFactory.TryGetContent(dataSource.ContentId, out var content)) {
                //It is necessary to link the layer in the content
                if (content.Layer.ChildLayers.Any(x => x.ContentId.Equals(layer.ContentId)) == false) {
                    (content.Layer as MapObjectMainLayer).AddSubLayer(layer as Dorvorio.Core.DataLayer.SubLayer);
                }

                (content as AbstractContent).CreateOrUpdate(features, layer, true);
                return;
            }
            
            if (layer.NumberOfObjects <= _autoLoadMaxContent) {
                LoadAndDrawData(dataSource, new[] {layer});
            }
        }

        /// <summary>
        /// Searches FilterData records of the layer's data and content type and copies the
        /// requested attribute values onto the matching map objects of the layer. Each requested
        /// name becomes a return field, so "Status" is requested as "FilterValues.Status" together
        /// with ReferenceContentId.
        /// </summary>
        public void GetColorAttributeValues(MapObjectSubLayer layer, string[] attributeValue) {
            var dataType = layer.DataType;
            var contentType = layer.ContentType;
            List<string> returnValues = attributeValue.Select(item => "FilterValues." + item).ToList();
            returnValues.Add("ReferenceContentId");

            var queryParameterDtos = new[] {
                new QueryParameterDto("AND", "ContentType", "=", ContentTypeConstants.FilterData),
                new QueryParameterDto("AND", "ReferenceDataType", "=", dataType.ToString()),
                new QueryParameterDto("AND", "ReferenceContentType", "=", contentType)
            };

            var filter = new SearchFilterDto(returnValues, queryParameterDtos);
            SessionManager.Instance.WebClient.Search(filter, (req, res) => {
                if (res.IsNonNullAndSuccess()) {
                    var responseObject = JsonConvert.DeserializeObject<JObject>(res.DataAsText);
                    var resultArray = responseObject?["result"];
                    var results = resultArray != null ? resultArray.Values<JObject>().ToList() : new List<JObject>();
                    foreach (var result in results) {
                        var dictionary = GetAttributeValue(result.ToObject<Dictionary<string, object>>(), attributeValue);

                        // A result without ReferenceContentId parses an empty string, and
                        // Guid.Parse throws FormatException for it.
                        var referenceContentId = Guid.Parse(result["ReferenceContentId"]?.ToString() ?? string.Empty);

                        var mapObject = layer.FindById(referenceContentId);

                        if (mapObject == null) {
                            continue;
                        }

                        foreach (var key in dictionary.Keys) {
                            // TryAdd keeps values that already exist, so this call only adds
                            // attributes the object did not have yet.
                            mapObject.ColorableAttributeDict.TryAdd(key, dictionary[key]);
                        }

                        if (mapObject.DataType == DataType.Discovery) {
                            UpdateDiscoveryActiveStatus(mapObject);
                        }

                        // attributeValue must not be empty, or First throws
                        // InvalidOperationException.
                        mapObject.ActiveAttribute.Value = attributeValue.First();
                    }
                } else {
                    // Resend count per request object, using the post-increment in
                    // IncreaseRetryAndSend. The first failure stores 0 and resends, leaving 1;
                    // later failures with stored values 1, 2 and 3 pass the <= check and resend. A
                    // stored 4 stops, so up to four resends happen.
                    if (_retryRequests.TryGetValue(req, out var numberOfRetries)) {
                        if (numberOfRetries <= MaxRetries) {
                            IncreaseRetryAndSend();
                        }
                    } else {
                        _retryRequests.Add(req, 0);
                        IncreaseRetryAndSend();
                    }

                    void IncreaseRetryAndSend() {
                        var retries = _retryRequests[req]++;
                        Debug.LogWarning($"Failed getting PresetColorAttribute for: {dataType}. Retries: {retries - 1}");
                        req.Send();
                    }
                }
            });
        }

        /// <summary>
        /// For a discovery whose Activity Status is "Included in other discovery", copies the
        /// Activity Status of the object with the same name as the discovery's FieldName property,
        /// found in the first Prospect sublayer. Each missing piece along the way leaves the status
        /// unchanged.
        /// </summary>
        private void UpdateDiscoveryActiveStatus(MapObject mapObject) {
            if (!mapObject.ColorableAttributeDict.ContainsKey("Activity Status")) {
                return;
            }

            if (!string.Equals("Included in other discovery", mapObject.ColorableAttributeDict["Activity Status"].ToString())) {
                return;
            }

            // Only the first Prospect sublayer is searched; a sublayer of another class makes the
            // cast give null and ends the method.
            var prospectLayer = Singleton<LayerManager>.Instance.SubLayers.FirstOrDefault(x => x.DataType == DataType.Prospect) as MapObjectSubLayer;

            if (prospectLayer == null) {
                return;
            }

            if (mapObject.Feature.Properties.ContainsKey("FieldName") == false) {
                return;
            }

            var fieldName = prospectLayer.FindByName(mapObject.Feature.Properties["FieldName"].ToString());

            if (fieldName == null) {
                return;
            }

            if (fieldName.ColorableAttributeDict.ContainsKey("Activity Status") == false) {
                return;
            }

            //Setting the active attribute to be the same as the prospect it is related to
            mapObject.ColorableAttributeDict["Activity Status"] = fieldName.ColorableAttributeDict["Activity Status"];
        }

        /// <summary>
        /// Replaces all colorable attributes of each object with one default entry. For layer
        /// "Wells" the key is "Wells theme" with value "default", and that key becomes the active
        /// attribute.
        /// </summary>
        public void SetDefaultColor(IEnumerable<MapObject> content) {
            foreach (var mapObject in content) {
                mapObject.ColorableAttributeDict.Clear();
                mapObject.ColorableAttributeDict.Add(mapObject.Layer.Name + " theme", "default");
                mapObject.ActiveAttribute.Value = mapObject.ColorableAttributeDict.Keys.FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds a dictionary of the requested attributes found in the search result. Missing keys
        /// are skipped, and null inputs are logged and give an empty dictionary.
        /// </summary>
        private Dictionary<string, object> GetAttributeValue(Dictionary<string, object> attributeValues, IEnumerable<string> presetColorAttribute) {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            if (attributeValues == null) {
                Debug.LogError("Attribute values are null in GetAttributeValue function.");
                return dictionary;
            }

            if (presetColorAttribute == null) {
                Debug.LogError("PresetColorAttribute is null in GetAttributeValue function.");
                return dictionary;
            }

            foreach (var s in presetColorAttribute) {
                if (!attributeValues.ContainsKey(s)) {
                    continue;
                }

                try {
                    // Arrays become lists of lowercase strings. ["A", {"name":"B"}] gives ["a",
                    // "b"], because scalar tokens use their own text and object tokens take their
                    // first property's value.
                    if (attributeValues[s] is JArray jArray) {
                        List<string> valuesList = new List<string>();
                        foreach (var jToken in jArray) {
                            // Scalar tokens have no child tokens, so Any is false for them and
                            // true for objects with at least one property.
                            if (!jToken.Any()) {
                                valuesList.Add(jToken.ToString().ToLower());
                            } else {
                                var tempDictionary = jToken.ToObject<Dictionary<string, string>>();

                                if (tempDictionary != null) {
                                    valuesList.Add(tempDictionary.First().Value.ToLower());
                                }
                            }
                        }

                        dictionary.Add(s, valuesList);
                    } else {
                        // Non-array values keep their original case, unlike array items.
                        dictionary.Add(s, attributeValues[s].ToString());
                    }
                } catch (Exception e) {
                    Debug.LogError("Error in parsing attribute values" + e.Message + " " + attributeValues[s].GetType());
                    // The error is logged with the value's runtime type and rethrown to the
                    // caller.
                    throw;
                }
            }

            return dictionary;
        }

        /// <summary>
        /// This function gets the preset color attribute of one specific map object.
        /// </summary>
        public void GetColorAttrValForSingleMapObject(MapObjectSubLayer layer, MapObject mapObject) {
            // The layer's own theme entry is left out of the search, since it has no FilterData
            // value to fetch.
            var attributeValue = layer.ColorableAttribute.AttributeWithPresetColor
                .Where(item => item != layer.Name + " theme").ToArray();

            List<string> returnValues = attributeValue.Select(item => "FilterValues." + item).ToList();
            returnValues.Add("ReferenceContentId");

            var queryParameterDtos = new[] {
                new QueryParameterDto("AND", "ContentType", "=", "FilterData"),
                new QueryParameterDto("AND", "ReferenceDataType", "=", mapObject.DataType.ToString()),
                new QueryParameterDto("AND", "ReferenceContentType", "=", mapObject.ContentType)
            };

            var filter = new SearchFilterDto(returnValues, queryParameterDtos);
            var json = JsonConvert.SerializeObject(filter);
            SessionManager.Instance.WebClient.Search(filter, (req, res) => {
                if (res.IsNonNullAndSuccess()) {
                    var responseObject = JsonConvert.DeserializeObject<JObject>(res.DataAsText);
                    var resultArray = responseObject?["result"];
                    var results = resultArray != null ? resultArray.Values<JObject>().ToList() : new List<JObject>();
                    foreach (var result in results) {
                        try {
                            // The search returns every object of this type, so results for other
                            // objects are skipped here. A missing or malformed id is written to
                            // the console and rethrown.
                            var singleObjectId = Guid.Parse(result["ReferenceContentId"]?.ToString() ?? string.Empty);

                            if (!singleObjectId.Equals(mapObject.ContentId)) {
                                continue;
                            }
                        } catch (Exception e) {
                            Console.WriteLine(e);
                            throw;
                        }

                        var dictionary = GetAttributeValue(result.ToObject<Dictionary<string, object>>(), attributeValue);
                        // The object's dictionary is replaced by the new one, so earlier entries,
                        // including any default theme entry, are dropped.
                        mapObject.ColorableAttributeDict.Clear();
                        mapObject.ColorableAttributeDict = dictionary;

                        if (mapObject.DataType == DataType.Discovery) {
                            UpdateDiscoveryActiveStatus(mapObject);
                        }

                        // Adds the default theme entry again, keyed by the lowercase layer name
                        // followed by "theme".
                        mapObject.ColorableAttributeDict.Add(mapObject.Layer.Name.ToLower() + "theme", "default");

                        // When the object already shows the layer's active attribute,
                        // OnValueChanged is invoked directly so listeners redraw with the new
                        // dictionary even though the value is unchanged.
                        if (mapObject.ActiveAttribute.Value == layer.ColorableAttribute.ActiveAttribute.Value) {
                            mapObject.ActiveAttribute.OnValueChanged.Invoke();
                        } else {
                            mapObject.ActiveAttribute.Value = layer.ColorableAttribute.ActiveAttribute.Value;
                        }
                    }
                } else {
                    Debug.LogError("Error: " + res.FormatMessage());
                    // A failed search is resent at most MaxRetries times.
                    _retryRequests.TryGetValue(req, out var numberOfRetries);

                    // With no stored count the value is 0. Failures at 0, 1 and 2 each resend and
                    // store the next count; at 3 the request is dropped.
                    if (numberOfRetries < MaxRetries) {
                        _retryRequests[req] = numberOfRetries + 1;
                        req.Send();
                    }
                }
            });
        }

        public void Set2DViewMode() {
            CurrentViewType = _viewModeMap;
        }

        public void Set3DViewMode() {
            CurrentViewType = _viewModeUtm;
        }

        public void SetGlobeViewMode() {
            CurrentViewType = _viewModeGlobe;
        }

        /// <summary>
        /// With no view type set, GetAtPoint returns an empty collection.
        /// </summary>
        public void SetCustomViewMode() {
            CurrentViewType = null;
        }

        /// <summary>
        /// Delegates hit-testing to the current view type, falling back to
        /// MapObject.EmptyCollection when no view type is set or the view type returns null.
        /// </summary>
        public IEnumerable<MapObject> GetAtPoint(Vector2 screenPosition) {
            return CurrentViewType?.ScreenPointSelect(screenPosition) ?? MapObject.EmptyCollection;
        }

        /// <summary>
        /// Sets AnyMapObjectFiltered to false without reading any DataTypeContent.
        /// </summary>
        public void CheckFilterStatus() {
            var anyDtcFiltered = false;
            AnyMapObjectFiltered.Value = anyDtcFiltered;
        }

        /// <summary>
        /// The data type must already have content; otherwise the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public MapObject FindMapObject(DataType dataType, string name) {
            return _dataTypeContent[dataType].FindByName(name);
        }

        public MapObject FindMapObject(Guid contentId) {
            return ContentFactory.FindMapObject(contentId);
        }

        /// <summary>
        /// False for sources never loaded and for sources removed since loading.
        /// </summary>
        public bool IsDataLoaded(Guid dataSource) {
            return _dataSourceStatus.ContainsKey(dataSource) && _dataSourceStatus[dataSource];
        }

        #region Export

        /// <summary>
        /// Set by ExportMapObject and read by OnGotExportFolder once the folder picker returns; a
        /// cancel resets the id to Guid.Empty.
        /// </summary>
        private Guid _exportMapObjectId;
        private DataType _exportMapObjectDataType;
        /// <summary>
        /// State of the single running full-layer export. The name and collected features are
        /// written to disk when the downloaded count reaches the total.
        /// </summary>
        private string _exportName;
        private List<Feature> _exportObjects;

        private int _numberOfObjectsDownloaded;
        private int _numberOfObjectsToExport;

        #endregion
    }
}
