/*
 * Base class for features drawn on the map, each built from a GeoJSON Feature whose Name,
 * ContentId and ContentType properties it reads. The constructor wires watchable flags into a
 * chain: layer, filter, tag, edit-mode and override changes recompute IsActive, and IsActive with
 * the zoom, cluster and filter flags recomputes CanGetVisualizer, which drives rendering.
 * Attachments and info-panel data come from the web client's Search with a ContentType plus
 * ReferenceContentId filter, with pending flags that merge requests made while one is in flight.
 * Context-menu rows are rebuilt from runtime type, data type and the layer's data-source
 * permissions, then pushed through OnOptionsRefreshed. Objects sort by names split on slash,
 * hyphen and space, with numeric segments compared as integers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.Media;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Licence;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.DocumentImport;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views.Generic.Scriptable;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.BelnezaPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Surfaces;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using Mapbox.Utils;
using Mapbox.Unity.Utilities;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Acts as its own comparer and comparable for both MapObject and IMapObjectIdentifier; every
    /// path ends in CompareNames on NameRef.
    /// </summary>
    public abstract class MapObject : IMapObjectIdentifier, IContentReference, IComparer<IMapObjectIdentifier>,
        IComparable<IMapObjectIdentifier>, IClickable, IDisposable, IPermissionObject, IComparer<MapObject>,
        IComparable<MapObject>
    {
        /// <summary>
        /// Keys into Feature.Properties; the constructor requires Name, ContentId and ContentType
        /// to be present.
        /// </summary>
        public static class PropertyKeys
        {
            public const string ContentType = "ContentType";
            public const string ContentId = "ContentId";
            public const string Name = "Name";
            public const string DataType = "DataType";
            public const string UtmPosition = "UtmPosition";

            public const string GeodeticDatum = "GeodeticDatum";
            public const string Domain = "Domain";
            public const string SurfaceCoordinateUtilities = "SurfaceCoordinateUtilities";
            public const string Path = "Path";

            /// <summary>
            /// Throws if the ContentId key is absent, its value is null, or the text is not a GUID.
            /// </summary>
            public static Guid GetId(Feature feature)
            {
                return Guid.Parse(feature.Properties[ContentId].ToString());
            }

            public static string GetName(Feature feature)
            {
                return feature.Properties[Name].ToString();
            }
        }
        
        /// <summary>
        /// RefreshActive reads this: Custom makes IsActive the inverse of _isOverridden, Secondary
        /// follows the tag flag, and None and Hidden both take the default branch that combines
        /// layer, filter and edit-mode flags.
        /// </summary>
        public enum OverrideStateType
        {
            None,
            Custom,
            Secondary,
            Hidden
        }

        /// <summary>
        /// Chooses whether RefreshOptions offers the add-to-table row or the remove-from-table row.
        /// </summary>
        public enum AttributeTableState
        {
            Add,
            Remove
        }

        /// <summary>
        /// Mirrored by the IsFaded and IsHighlighted flags; SetHighlightFadeStates keeps all three
        /// consistent.
        /// </summary>
        public enum HighlightFadeState
        {
            None,
            Highlight,
            Fade
        }

        /// <summary>
        /// Lazy sequence built in the constructor; it is enumerated afresh by each GetAllOptions
        /// call.
        /// </summary>
        private readonly IEnumerable<IMenuRow> _coreOptions;
        /// <summary>
        /// Built once in the constructor and holding only the Tags submenu; Options always places
        /// it first.
        /// </summary>
        private readonly IMenuRow[] _standardMenuOptions;
        /// <summary>
        /// Flipped by ToggleOverrideState and read only in the Custom branch of RefreshActive.
        /// </summary>
        private bool _isOverridden;
        /// <summary>
        /// Receives the current Options array from TryCallOptionsRefresh once a rebuild of either
        /// option list ends.
        /// </summary>
        public Action<IMenuRow[]> OnOptionsRefreshed;

        [NonSerialized]
        public readonly BoolWatchable IsInInspectView = new BoolWatchable();

        [NonSerialized]
        public readonly Watchable<string> Name = new Watchable<string>();

        /// <summary>
        /// Filled lazily by the BoundingBox getter or AssignBoundingBox, and rebuilt eagerly by
        /// UpdateGeometry.
        /// </summary>
        private BoundingBox _boundingBox;
        public KeyValuePair<DataType, string> DataTypeContentKeyVal;
        public AttributeTableState AttTableState;
        public Action OnGeometryUpdated;
        public Action<MapObject> OnGeometryUpdatedRef;
        private ClusterVisibility _clusterVisibility;

        public Action OnFinishedUploadingAny;

        /// <summary>
        /// Set when a load is requested while one is in flight; OnGotAllAttachments then runs
        /// exactly one more search, however many requests arrived meanwhile.
        /// </summary>
        private bool _queuedReloadAttachments;

        /// <summary>
        /// While either flag is set, TryCallOptionsRefresh returns without raising
        /// OnOptionsRefreshed.
        /// </summary>
        private bool _isRefreshingOptions;
        private bool _isRefreshingPermissionOptions;

        /// <summary>
        /// Shared by all instances; the IsHighlighted handler added in the constructor adds and
        /// removes entries.
        /// </summary>
        private static readonly List<MapObject> _highlightedMapObjects = new List<MapObject>();

        private readonly List<IMenuRow> _options = new List<IMenuRow>();
        private readonly List<IMenuRow> _permissionDependentOptions = new List<IMenuRow>();

        /// <summary>
        /// Multicast delegate collecting callers who asked for info-panel data while one request
        /// was pending; all of them receive the single result.
        /// </summary>
        private Action<IInfoPanelView> _onGotInfoPanelData;
        private bool _infoPanelDataPending;

        public readonly SWatchable<OverrideStateType> IsActiveOverrideState =
            new SWatchable<OverrideStateType>(OverrideStateType.None);

        /// <summary>
        /// One entry per filter id with whether this object matches it. RefreshActiveByFilter
        /// requires every value to be true, so an empty dictionary counts as active.
        /// </summary>
        private readonly Dictionary<Guid, bool> _filterMatchDict = new Dictionary<Guid, bool>();

        //Render
        public readonly BoolWatchable CanGetVisualizer = new BoolWatchable(); //Set when all active and visible

        /// <summary>
        /// Starts true so non-point geometries, which never cluster, are not blocked.
        /// </summary>
        public readonly BoolWatchable CanGetVisualizerByClusters = new BoolWatchable(true);
        public readonly BoolWatchable CanGetVisualizerByZoom = new BoolWatchable(true);
        public readonly BoolWatchable CanGetVisualizerByFilter = new BoolWatchable(true);
        /// <summary>
        /// Holds the same state as IsFaded and IsHighlighted, as one value for listeners that want
        /// a single watchable.
        /// </summary>
        public readonly SWatchable<HighlightFadeState> WatchableHighlightFadeState = new SWatchable<HighlightFadeState>(HighlightFadeState.None);

        public static IEnumerable<MapObject> HighlightedMapObjects => _highlightedMapObjects;
        
        //Flags to determine if item is actively displayed in current view
        public readonly BoolWatchable IsActive = new BoolWatchable(true);
        public readonly BoolWatchable IsActiveByLayer = new BoolWatchable(true);
        public readonly BoolWatchable IsActiveByFilters = new BoolWatchable(true);
        
        /// <summary>
        /// Starts false; RefreshActiveByTags in the constructor passes the object to TagsManager.
        /// It affects IsActive only under the Secondary override.
        /// </summary>
        private readonly BoolWatchable _isActiveByTags = new BoolWatchable(false);

        /// <summary>
        /// Protected so derived types can take the object out of view while editing; any change
        /// re-runs RefreshActive.
        /// </summary>
        protected readonly BoolWatchable IsActiveByEditMode = new BoolWatchable(true);

        public readonly BoolWatchable IsHovered = new BoolWatchable();
        public readonly BoolWatchable IsSelected = new BoolWatchable();
        public readonly BoolWatchable IsRemoved = new BoolWatchable();
        public readonly BoolWatchable IsFaded = new BoolWatchable();
        public readonly BoolWatchable IsHighlighted = new BoolWatchable();
        /// <summary>
        /// Not serialized; holds the stratigraphy selection a panel shows for this object.
        /// </summary>
        [NonSerialized] public readonly Watchable<BelnezaPanel.stratigraphyWellbore> showStratigraphy = new Watchable<BelnezaPanel.stratigraphyWellbore>();
        public readonly BoolWatchable IsLoadingAttachments = new BoolWatchable();
        public readonly BoolWatchable IsUploadingDocument = new BoolWatchable();
        public readonly BoolWatchable IsUploadingData = new BoolWatchable();
        public readonly BoolWatchable IsUploadingImage = new BoolWatchable();
        public readonly BoolWatchable IsUploadingProductionProfile = new BoolWatchable();
        
        // IContentReference
        public abstract DataType DataType { get; }

        public abstract Action OnPropertiesUpdated { get; set; }

        /// <summary>
        /// Throws if the feature lacks the required properties; the catch logs and rethrows, so no
        /// half-built object escapes.
        /// </summary>
        protected MapObject(Feature f, SubLayer layer)
        {
            try
            {
                Name.Value = f.Properties[PropertyKeys.Name].ToString();
                ContentId = Guid.Parse(f.Properties[PropertyKeys.ContentId].ToString());
                ContentType = f.Properties[PropertyKeys.ContentType].ToString();
                // A "Prospect" content type is keyed as "NpdProspect" for attribute-table lookups;
                // other types use their own name. DataType is a derived override called before the
                // derived constructor body runs, so it must not depend on state that body sets.
                DataTypeContentKeyVal = ContentType == "Prospect"
                    ? new KeyValuePair<DataType, string>(DataType, "NpdProspect")
                    : new KeyValuePair<DataType, string>(DataType, ContentType);

                // Permissions load per content id; the name is passed as the NameRef value at this
                // moment.
                PermissionLoader = new PermissionLoader(ContentId, NameRef);

                GeoType = GeoJsonParsingUtils.GetGeoType(f.Geometry);

                ColorableAttributeDict = new Dictionary<string, object>();
                ActiveAttribute = new Watchable<string>();
            
                // Feature must be assigned before the object is queued, because a BoundingBox is
                // built from Feature.
                Feature = f;
                BoundingBoxFactory.Instance.QueueInstantiation(this);

                // Subscribed after the initial Name assignment, so later renames are written back
                // into Feature.Properties.
                Name.OnChanged += UpdateName;

                _coreOptions = GetCoreOptions();
                _standardMenuOptions = GetStandardMenuOptions();
            }
            catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log($"Stopped during MapObject constructor for object: {Name} with message: {e.Message}.");
                throw;
            }

            // The options are built on each read, so EnterInspectView set by a derived
            // constructor, after this one, still adds its row.
            IEnumerable<IMenuRow> GetCoreOptions()
            {
                // The theme style is read once here, so icons in the core rows come from the theme
                // at construction time.
                var style = ApplicationSettings.Theme.UiStyle;

                IEnumerable<IMenuRow> GetOptions()
                {
                    yield return new LabeledAction("Zoom to position", style.UiIcons.Position, ZoomTo);
                    yield return new LabeledAction("Open info window", style.UiIcons.Info, OpenInfo);

                    // Evaluated on each enumeration, so an EnterInspectView assigned later still
                    // produces the row.
                    if (HasInspectView)
                    {
                        yield return new LabeledAction("Well view", style.DataTypeIcons.Wellpath, EnterInspectView);
                    }
                }

                return GetOptions();
            }

            IMenuRow[] GetStandardMenuOptions()
            {
                var tagIcon = ApplicationSettings.Theme.UiStyle.UiIcons.Tags;

                // The submenu opens the shared tags popup; the callback ignores popups of any
                // other type.
                return new IMenuRow[]
                {
                    new SubMenu("Tags", tagIcon, UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<TagsControllerPopup>, popup =>
                    {
                        if (popup is not TagsControllerPopup tagsPopup)
                            return;

                        tagsPopup.PreferredAlignment = Alignment.Right;
                        tagsPopup.SetMapObject(this);
                    }),
                };
            }
            
            // Lets derived types react through CheckDependencies each time the content manager's
            // data sources update.
            Singleton<ContentManager>.Instance.OnDataSourcesUpdated += CheckDependencies;
            // The filter dictionary is still empty here, so this sets IsActiveByFilters to true.
            RefreshActiveByFilter();
            RefreshActiveByTags();

            // Each switch feeding IsActive re-runs RefreshActive when it changes.
            foreach (var switchWatchable in new IWatchable[] { IsActiveByLayer, IsActiveByFilters, _isActiveByTags, IsActiveOverrideState, IsActiveByEditMode, IsActiveByEditMode })
            {
                switchWatchable.OnValueChanged += RefreshActive;
            }
            
            CanGetVisualizerByZoom.OnValueChanged += RefreshCanGetVisualizer;
            IsActive.OnValueChanged += RefreshCanGetVisualizer;
            // A filter result change also refreshes highlight and fade state.
            IsActiveByFilters.OnValueChanged += RefreshVisualization;

            // Only points subscribe to cluster changes; for other geometries the cluster check is
            // always true.
            if (GeoType == GeoType.Point)
            {
                // Layer is still null here; the cluster expression never reaches Layer.Settings
                // because _clusterVisibility stays null until SetClusterVisibility, and && stops
                // before that term.
                RefreshCanGetVisualizerByClusters();
                CanGetVisualizerByClusters.OnValueChanged += RefreshCanGetVisualizer;
            }

            // Initial computation runs before any layer is set; it reads only flags, and zoom and
            // cluster flags still hold their default true.
            RefreshActive();
            RefreshCanGetVisualizer();

            // Attaches layer listeners and refreshes the layer, zoom and cluster flags, then both
            // option lists.
            SetLayer(layer);
            
            // Keeps the static highlighted list in step with this object's highlight flag.
            IsHighlighted.OnChanged += isHighlighted =>
            {
                if(isHighlighted)
                {
                    _highlightedMapObjects.Add(this);
                }
                else
                {
                    _highlightedMapObjects.Remove(this);
                }
            };
        }

        #region General

        /// <summary>
        /// Changed only through SetLayer, which moves the event subscriptions along with it.
        /// </summary>
        public SubLayer Layer { get; private set; }

        #endregion

        #region Data Related
        // DataType implemented in derived types

        public string ReferenceContentType => ContentType;
        /// <summary>
        /// These reference members expose the object's own identity through IContentReference.
        /// </summary>
        public Guid ReferenceContentId => ContentId;
        public string ReferenceDataType => DataType.ToString();
        public string ReferenceContentName => NameRef;

        public Guid ContentId { get; }
        public string ContentType { get; }
        public string NameRef => Name.Value;
        public GeoType GeoType { get; }
        
        /// <summary>
        /// Generic objects have no data-type icon, so the icon is chosen by geometry type.
        /// </summary>
        public virtual Sprite Sprite
        {
            get
            {
                if (DataType != DataType.Generic)
                {
                    return DataType.Sprite();
                }
                else
                {
                    return GeoType.Sprite();
                }
            }
        }
        
        public PermissionLoader PermissionLoader { get; }
        
        /// <summary>
        /// OnGotAllAttachments raises all three on each completed search, with empty arrays when
        /// the request fails.
        /// </summary>
        public event Action<DocumentReferenceFull[]> OnGotDocuments;
        public event Action<DocumentReferenceFull[]> OnGotDataFiles;
        public event Action<DocumentReferenceFull[]> OnGotImages;

        private void LoadAttachments(OnRequestFinishedDelegate onComplete)
        {
            LoadAttachments(ContentId, onComplete);
        }

        /// <summary>
        /// Asks for document-reference content whose ReferenceContentId is the given id; onComplete
        /// receives the raw HTTP request and response.
        /// </summary>
        public static void LoadAttachments(Guid contentId, OnRequestFinishedDelegate onComplete)
        {
            var filter = new SearchFilterDto(
                new QueryParameterDto(
                    "AND",
                    "ContentType",
                    "=",
                    ContentTypeConstants.DocRef),
                new QueryParameterDto(
                    "AND",
                    "ReferenceContentId",
                    "=",
                    contentId));
            SessionManager.Instance.WebClient.Search(filter, onComplete);
        }

        /// <summary>
        /// Clears the upload flags, notifies listeners, then reloads attachments so the new file
        /// shows up.
        /// </summary>
        public void FinishUpload()
        {
            IsUploadingDocument.Value = false;
            IsUploadingData.Value = false;
            IsUploadingProductionProfile.Value = false;
            OnFinishedUploadingAny?.Invoke();

            TryLoadAllAttachments();
        }

        /// <summary>
        /// Merges overlapping calls: while a load is running, a call only marks a reload for when
        /// the current one finishes.
        /// </summary>
        public void TryLoadAllAttachments()
        {
            if (IsLoadingAttachments.Value)
            {
                _queuedReloadAttachments = true;
                return;
            }
            
            IsLoadingAttachments.Value = true;
            
            // Objects whose data type carries production profiles also refresh the portfolio
            // manager's profile data.
            if(HasProductionProfile)
            {
                DataManagerFactory.GetPortfolioManager().GetProductionProfilesData();
            }
            
            LoadAttachments(OnGotAllAttachments);
        }

        /// <summary>
        /// Splits the search result into data files, images and remaining documents. On a failed
        /// response all three stay empty, yet the events still fire and the loading flag clears.
        /// </summary>
        private void OnGotAllAttachments(HTTPRequest req, HTTPResponse res)
        {
            DocumentReferenceFull[] fullAttachments = Array.Empty<DocumentReferenceFull>();
            DocumentReferenceFull[] dataFiles = Array.Empty<DocumentReferenceFull>();
            DocumentReferenceFull[] documentImages = Array.Empty<DocumentReferenceFull>();

            if (res.IsNonNullAndSuccess())
            {
                var allAttachments = JsonConvert.DeserializeObject<GetDocumentReferenceModel>(res.DataAsText)
                    .result
                    .Select(x => new DocumentReferenceFull(x)).ToList();

                // Data files are chosen by extension of Name and images by Extension, so a file
                // matching both tests appears in both arrays.
                dataFiles = allAttachments.Where(x => x.Name.HasApprovedDataExtension()).ToArray();
                documentImages = allAttachments.Where(x => x.Extension.HasImageExtension()).ToArray();
                
                // Logic checks for faults in backend system so we never see faulty data
                fullAttachments = allAttachments.Except(dataFiles.Union(documentImages)).ToArray();
                if (fullAttachments.Length != fullAttachments.Length)
                {
                    var duplicates = string.Join("\n", fullAttachments.Except(fullAttachments).Select(d =>  $"id: {d.ContentId}, url: {d.Url}"));
                    Debug.LogWarning($"MapObject.OnGotAllDocuments: found duplicate document urls:\n{duplicates}");
                }
                
                if (dataFiles.Length != dataFiles.Length)
                {
                    var duplicates = string.Join("\n", dataFiles.Except(dataFiles).Select(d =>  $"id: {d.ContentId}, url: {d.Url}"));
                    Debug.LogWarning($"MapObject.OnGotAllDocuments: found duplicate data file urls:\n{duplicates}");
                }
                
                if (documentImages.Length != documentImages.Length)
                {
                    var duplicates = string.Join("\n", documentImages.Except(documentImages).Select(d =>  $"id: {d.ContentId}, url: {d.Url}"));
                    Debug.LogWarning($"MapObject.OnGotAllDocuments: found duplicate image urls:\n{duplicates}");
                }
            }

            // The events fire in this order while IsLoadingAttachments is still true; listeners
            // see the flag clear only afterwards.
            OnGotDocuments?.Invoke(fullAttachments);
            OnGotDataFiles?.Invoke(dataFiles);
            OnGotImages?.Invoke(documentImages);
            IsLoadingAttachments.Value = false;

            // The queued reload calls the search directly rather than TryLoadAllAttachments, so
            // the loading flag is not set again and profile data is not requested again.
            if (_queuedReloadAttachments)
            {
                _queuedReloadAttachments = false;
                LoadAttachments(OnGotAllAttachments);
            }
        }
        #endregion

        #region Feature & BoundingBox logic

        /// <summary>
        /// Hook for derived types to read extra feature properties; the base does nothing.
        /// </summary>
        public virtual void SetProperties(Feature feature)
        {
        }

        public Feature Feature { get; private set; }

        /// <summary>
        /// Writes the new name into the feature's property dictionary, so anything reading Feature
        /// sees the rename.
        /// </summary>
        private void UpdateName(string newName)
        {
            Feature.Properties[PropertyKeys.Name] = newName;
        }

        /// <summary>
        /// Built on first read from Feature when nothing assigned it earlier.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get => _boundingBox ?? AssignBoundingBox();
            set => _boundingBox = value;
        }

        /// <summary>
        /// Returns the cached box when present; otherwise builds it from the current Feature and
        /// caches it.
        /// </summary>
        public BoundingBox AssignBoundingBox()
        {
            if (_boundingBox != null)
                return _boundingBox;

            _boundingBox = new BoundingBox(Feature);

            return _boundingBox;
        }

        /// <summary>
        /// Keeps the properties and id and swaps only the geometry. The box is rebuilt at once so
        /// listeners of both callbacks read bounds that match the new shape.
        /// </summary>
        public void UpdateGeometry(IGeometryObject geo)
        {
            Feature = new Feature(geo, Feature.Properties, Feature.Id);
            _boundingBox = new BoundingBox(Feature);
            OnGeometryUpdated?.Invoke();
            OnGeometryUpdatedRef?.Invoke(this);
        }
        #endregion

        #region Reference

        public MapObject Reference => this;

        /// <summary>
        /// Always true because the reference is the object itself.
        /// </summary>
        public bool TryRefreshReference()
        {
            return true;
        }

        /// <summary>
        /// Moves subscriptions from the old layer to the new one. The new layer must not be null,
        /// since its events are used unconditionally.
        /// </summary>
        public void SetLayer(SubLayer layer)
        {
            if (Layer != null)
            {
                Layer.IsEnabled.OnValueChanged -= RefreshActiveByLayer;
                Layer.IsVisibleByZoom.OnValueChanged -= RefreshCanGetVisualizerByZoom;
                if (GeoType == GeoType.Point)
                {
                    // Unsubscribed only for points, mirroring the point-only subscription below.
                    Layer.Settings.WatchableUseClusters.OnValueChanged -= RefreshCanGetVisualizerByClusters;
                }
            }

            Layer = layer;

            layer.IsEnabled.OnValueChanged += RefreshActiveByLayer;
            layer.IsVisibleByZoom.OnValueChanged += RefreshCanGetVisualizerByZoom;
            if (GeoType == GeoType.Point)
            {
                layer.Settings.WatchableUseClusters.OnValueChanged += RefreshCanGetVisualizerByClusters;
            }

            // Refreshes against the new layer at once rather than waiting for its next change.
            RefreshActiveByLayer();
            RefreshCanGetVisualizerByZoom();
            RefreshCanGetVisualizerByClusters();
            
            // Both option lists depend on the layer; permission rows come from the data source of
            // the layer's parent content.
            RefreshOptions();
            RefreshPermissionDependentOptions();
        }
        #endregion

        #region Color & style
        
        public Vector3 ActiveWorldPosition => GetActiveWorldPosition();

        public Dictionary<string, object> ColorableAttributeDict { get; set; }
        public Watchable<string> ActiveAttribute { get; set; }

        /// <summary>
        /// Three cases decide visibility. Under any override it mirrors IsActive. With
        /// highlight-fade off it needs IsActive and all three gates. With it on it uses
        /// IsActiveByLayer instead: an object failing a filter has IsActiveByFilters and IsActive
        /// false, but SetFilterMatch left the filter gate true, so it stays drawn, just faded.
        /// </summary>
        private void RefreshCanGetVisualizer()
        {
            //Temporary manual state
            if (IsActiveOverrideState.Value != OverrideStateType.None)
            {
                CanGetVisualizer.Value = IsActive;
            }
            else
            {
                if (ApplicationSettings.UserPreferences.HighlightFadeMapObjects == false)
                {
                    CanGetVisualizer.Value = IsActive.Value && CanGetVisualizerByFilter && CanGetVisualizerByClusters && CanGetVisualizerByZoom;
                }
                else
                {
                    //auto state
                    CanGetVisualizer.Value = CanGetVisualizerByFilter && CanGetVisualizerByClusters &&
                                             CanGetVisualizerByZoom && IsActiveByLayer;
                }
            }
        }

        /// <summary>
        /// Assumes a layer is set; callers are SetLayer and the layer's zoom event.
        /// </summary>
        private void RefreshCanGetVisualizerByZoom()
        {
            CanGetVisualizerByZoom.Value = Layer!.IsVisibleByZoom;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. A point is allowed when clustering is off globally, or
        /// when a cluster visibility exists and either the layer does not cluster or that cluster
        /// is visible. Example: a point with clusters on globally and no cluster visibility
        /// assigned evaluates to false.
        /// </summary>
        private void RefreshCanGetVisualizerByClusters()
        {
            CanGetVisualizerByClusters.Value = GeoType != GeoType.Point ||
                                               ClusterRenderer.ClustersOn == false ||
                                               _clusterVisibility != null && (Layer.Settings.UseClusters == false ||
                                                                              _clusterVisibility.IsVisible);
        }

        /// <summary>
        /// Only the None/default branch calls RefreshCanGetVisualizer directly; the other branches
        /// rely on the IsActive listener added in the constructor.
        /// </summary>
        private void RefreshActive()
        {
            switch (IsActiveOverrideState.Value)
            {
                case OverrideStateType.Custom:
                    IsActive.Value = _isOverridden == false;
                    break;
                case OverrideStateType.Secondary:
                    IsActive.Value = _isActiveByTags.Value;
                    break;
                case OverrideStateType.None:
                default:
                    IsActive.Value = IsActiveByLayer && IsActiveByFilters && IsActiveByEditMode;
                    RefreshCanGetVisualizer();
                    break;
            }
        }

        /// <summary>
        /// With highlight-fade on, enabling the layer also refreshes highlight and fade, since the
        /// object is drawn again.
        /// </summary>
        private void RefreshActiveByLayer()
        {
            IsActiveByLayer.Value = Layer.IsEnabled;
            if (ApplicationSettings.UserPreferences.HighlightFadeMapObjects)
            {
                if (IsActiveByLayer)
                    RefreshVisualization();
            }
        }

        /// <summary>
        /// Example: entries {A: true, B: false} give false; removing B gives true.
        /// </summary>
        private void RefreshActiveByFilter()
        {
            IsActiveByFilters.Value = _filterMatchDict.Values.All(x => x);
        }

        /// <summary>
        ///  Used in MapObject interaction with EditTool
        /// </summary>
        /// <returns>Returns true if currently interactable</returns>
        public bool IsInteractable()
        {
            // Objects under the Secondary override stay interactable while active even when not
            // drawn.
            if (CanGetVisualizer)
                return true;
            if (IsActiveOverrideState.Value == OverrideStateType.Secondary && IsActive)
                return true;
            return false;
        }

        /// <summary>
        /// First call: the flag becomes true, the state Custom, and IsActive false, hiding the
        /// object. Second call: the flag becomes false and the state None, so IsActive is rebuilt
        /// from layer, filters and edit mode.
        /// </summary>
        public void ToggleOverrideState()
        {
            _isOverridden = !_isOverridden;
            RefreshOverrideState(_isOverridden ? OverrideStateType.Custom : OverrideStateType.None);
        }

        /// <summary>
        /// Keeps the layer's custom override id set in step with the state. Hidden changes the
        /// state but leaves the set unchanged.
        /// </summary>
        public void RefreshOverrideState(OverrideStateType overRideValue)
        {
            var mapObjectSubLayer = Layer as MapObjectSubLayer;

            // Setting the state first triggers RefreshActive through its listener; the None branch
            // there does not read _isOverridden, so resetting the flag afterwards is enough.
            IsActiveOverrideState.Value = overRideValue;

            if (overRideValue == OverrideStateType.None)
            {
                _isOverridden = false;

                if (mapObjectSubLayer != null && mapObjectSubLayer.MapObjectCustomOverrideIds.Contains(ContentId))
                    mapObjectSubLayer.MapObjectCustomOverrideIds.Remove(ContentId);
            }
            else if (overRideValue == OverrideStateType.Custom || overRideValue == OverrideStateType.Secondary)
            {
                if (mapObjectSubLayer != null)
                    mapObjectSubLayer.MapObjectCustomOverrideIds.Add(ContentId);
            }
        }

        public OverrideStateType GetOverrideState => IsActiveOverrideState.Value;

        /// <summary>
        /// New ids are stored as matching and existing ids keep their value. Adding a true entry
        /// cannot change an All-true test, so no refresh is needed.
        /// </summary>
        public void AddFilterIds(IEnumerable<Guid> filters)
        {
            foreach (var id in filters)
            {
                AddFilterId(id);
            }
        }

        public void AddFilterId(Guid filterId)
        {
            if (_filterMatchDict.ContainsKey(filterId))
                return;

            _filterMatchDict.Add(filterId, true);
        }

        /// <summary>
        /// Removing the last failing filter can turn IsActiveByFilters back to true.
        /// </summary>
        public void RemoveFilterId(Guid filterId)
        {
            _filterMatchDict.Remove(filterId);
            RefreshActiveByFilter();
        }

        public void SetHighlightFadeStates(HighlightFadeState state)
        {
            switch(state)
            {
                case HighlightFadeState.Highlight:
                    IsFaded.Value = false;
                    IsHighlighted.Value = true;
                    WatchableHighlightFadeState.Value = HighlightFadeState.Highlight;
                    break;
                case HighlightFadeState.Fade:
                    IsFaded.Value = true;
                    IsHighlighted.Value = false;
                    WatchableHighlightFadeState.Value = HighlightFadeState.Fade;
                    break;
                default:
                    IsFaded.Value = false;
                    IsHighlighted.Value = false;
                    WatchableHighlightFadeState.Value = HighlightFadeState.None;
                    break;
            }
        }

        /// <summary>
        /// With highlight-fade on, a mismatch only fades the object while this data type has active
        /// filters, and the filter gate stays open. With it off, the gate takes the match result.
        /// Example, off and match false: the gate closes, the entry becomes false,
        /// IsActiveByFilters becomes false, and visibility is recomputed.
        /// </summary>
        public void SetFilterMatch(Guid filterId, bool match)
        {
            if (ApplicationSettings.UserPreferences.HighlightFadeMapObjects)
            {
                if (GetFilterActiveStatus())
                {
                    // There are filters for this DataType, so update IsActive with current match
                    SetHighlightFadeStates(match ? HighlightFadeState.Highlight : HighlightFadeState.Fade);
                }
                else
                {
                    // No filters, so all match and there's no reason to highlight or fade
                    SetHighlightFadeStates(HighlightFadeState.None);
                }

                CanGetVisualizerByFilter.Value = true;
            }
            else
            {
                SetHighlightFadeStates(HighlightFadeState.None);
                CanGetVisualizerByFilter.Value = match;
            }

            _filterMatchDict[filterId] = match;
            RefreshActiveByFilter();
            RefreshCanGetVisualizer();
        }

        /// <summary>
        /// True when the filter manager counts at least one active filter for this object's data
        /// type.
        /// </summary>
        private bool GetFilterActiveStatus()
        {
            bool highlightFadeBasedOnFilters = false;
            if (FilterManager.Instance.GetActiveFilterCount(DataType) > 0)
            {
                highlightFadeBasedOnFilters = true;
            }
            return highlightFadeBasedOnFilters;
        }

        /// <summary>
        /// With highlight-fade on, the object is highlighted or faded from its combined filter
        /// result, but only while filters for its data type are active.
        /// </summary>
        public void RefreshVisualization()
        {
            if (ApplicationSettings.UserPreferences.HighlightFadeMapObjects)
            {
                if (!GetFilterActiveStatus())
                {
                    // No filters, so all match and there's no reason to highlight or fade
                    SetHighlightFadeStates(HighlightFadeState.None);
                }
                else
                {
                    // There are filters for this DataType, so update IsActive with current match
                    SetHighlightFadeStates(IsActiveByFilters ? HighlightFadeState.Highlight : HighlightFadeState.Fade);
                }

                CanGetVisualizerByFilter.Value = true;
            }
            else
            {
                SetHighlightFadeStates(HighlightFadeState.None);

                if (IsFaded.Value)
                {
                    CanGetVisualizerByFilter.Value = false;
                }
                else if (IsHighlighted.Value)
                {
                    CanGetVisualizerByFilter.Value = true;
                }
            }

            RefreshCanGetVisualizer();
        }

        /// <summary>
        /// Passes the object to TagsManager.UpdateTagVisibility, which decides tag visibility for
        /// it.
        /// </summary>
        private void RefreshActiveByTags()
        {
            TagsManager.Instance.UpdateTagVisibility(this);
        }

        /// <summary>
        /// The tag flag changes IsActive only under the Secondary override, but any change still
        /// re-runs RefreshActive.
        /// </summary>
        public void SetActiveByTags(bool active)
        {
            _isActiveByTags.Value = active;
        }

        /// <summary>
        /// Evaluates the delegate once, immediately.
        /// </summary>
        public void SetActiveByTags(Func<bool> isActive) => SetActiveByTags(isActive());
        #endregion

        #region MenuOptions

        /// <summary>
        /// Derived constructors set EnterInspectView after this base constructor, which is why the
        /// core options are enumerated lazily.
        /// </summary>
        public bool HasInspectView => EnterInspectView != null;
        public Action EnterInspectView { get; protected set; }

        public bool HasOptions => true;
        
        /// <summary>
        /// Selects the data types for which attachment loading also refreshes portfolio production
        /// profiles.
        /// </summary>
        public bool HasProductionProfile => DataType == DataType.PortfolioDoc || DataType == DataType.Field ||
                                            DataType == DataType.Discovery;
        /// <summary>
        /// Built fresh on each read: standard rows, then type rows, then permission rows. Union
        /// drops duplicates.
        /// </summary>
        public IMenuRow[] Options => _standardMenuOptions.Union(_options).Union(_permissionDependentOptions).ToArray();
        public IMenuRow[] AllOptions => GetAllOptions().ToArray();
        /// <summary>
        /// Core rows come first, then a separator line, then Options, so the separator appears even
        /// when Options is empty.
        /// </summary>
        private IEnumerable<IMenuRow> GetAllOptions()
        {
            foreach (IMenuRow coreOption in _coreOptions)
            {
                yield return coreOption;
            }
            yield return new MenuRowSpacing(MenuRowSpacingType.SeparatorLine);
            foreach (IMenuRow option in Options)
            {
                yield return option;
            }
        }

        private void TryCallOptionsRefresh()
        {
            if (_isRefreshingOptions || _isRefreshingPermissionOptions)
                return;

            OnOptionsRefreshed?.Invoke(Options);
        }

        /// <summary>
        /// Permissions arrive through a callback that may run later. With no data source nothing
        /// changes, and the earlier permission rows remain. When the rebuilt list is empty no
        /// refresh is raised.
        /// </summary>
        public void RefreshPermissionDependentOptions()
        {
            var dataSource = Layer.Parent.Content?.GetDataSource();
            if (dataSource != null)
            {
                dataSource.PermissionLoader.GetPermissions(permission =>
                {
                    // A null permission leaves the previous rows untouched.
                    if(permission == null)
                        return;
                    
                    if(_isRefreshingPermissionOptions)
                        return;
                    
                    _isRefreshingPermissionOptions = true;

                    var icons = LocalApplicationSettings.UiIcons;
                    _permissionDependentOptions.Clear();

                    var isSample = DataType == DataType.Sample;
                    var isPortfolioDoc = DataType == DataType.PortfolioDoc || DataType == DataType.Prospect;
                    var hasDataModal = isPortfolioDoc || DataType == DataType.ApplicationArea;
                    // Example: a Prospect with write and admin rights gets Change layer, View and
                    // edit data and Delete, since Prospect counts as a portfolio document.
                    // Read-only users of data-modal types get only View data.
                    if (permission.CanWrite)
                    {
                        if(permission.IsAdmin)
                            _permissionDependentOptions.Add(new SubMenu("Change layer", icons.ChangeLayer, UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<ChangeObjectLayerPopup>,
                                popup => (popup as ChangeObjectLayerPopup).InitSingle(this)));
                        if(hasDataModal)
                            _permissionDependentOptions.Add(new LabeledAction("View and edit data", icons.TableNpd, () => UiManager.Instance.Modals.OpenDataModal(this, true)));
                        if((permission.IsAdmin && isSample) || (permission.IsAdmin && isPortfolioDoc))
                            _permissionDependentOptions.Add(new LabeledAction("Delete", icons.Delete, () => Singleton<ContentManager>.Instance.DeleteContent(this)));
                    }
                    else
                    {
                        if(hasDataModal)
                            _permissionDependentOptions.Add(new LabeledAction("View data", icons.TableNpd, () => UiManager.Instance.Modals.OpenDataModal(this, false)));
                    }

                    _isRefreshingPermissionOptions = false;
                    
                    if(_permissionDependentOptions.HasContent())  
                        TryCallOptionsRefresh();
                });
            }
        }
        
        /// <summary>
        /// The flag makes any TryCallOptionsRefresh reached during the rebuild return early, so
        /// listeners get one refresh at the end.
        /// </summary>
        public void RefreshOptions()
        {
            _isRefreshingOptions = true;

            _options.Clear();

            var icons = LocalApplicationSettings.UiIcons;

            // Runtime type decides the extra rows; generic polygons get edit, cloud save and
            // delete actions.
            switch (this)
            {
                case GenericPolygonMapObject generic:
                    _options.AddRange(new IMenuRow[]
                    {
                        new LabeledAction("Edit geometry", icons.Edit, () => ToolsManager.Instance.SetPolygonMapObjectToEdit(generic)),
                        new LabeledAction("Save to cloud", icons.SaveToCloud, generic.SaveToCloudImport),
                        new LabeledAction("Delete", icons.Delete, generic.DeleteObject)
                    });

                    break;
            }

            // The portfolio-view row appears only for data types the production profile importer
            // supports.
            if (ProductionProfileImportUi.SupportedDataTypes.Contains(DataType))
            {
                var icon = LocalApplicationSettings.UiIcons.Graphs;
                _options.Add(new LabeledAction(
                    "Open in Portfolio view",
                    icon,
                    () => PortfolioViewModal.OpenAndLoad(this)));
            }
            
            var quanorennManager = DataManagerFactory.GetJallatorLicenceManager();
            // The licence book row is added only when the manager has data for this object and it
            // is a block or licence.
            if (quanorennManager.HasData(this))
            {
                var icon = LocalApplicationSettings.DataTypeIcons.Quanorenn;
                switch (DataType)
                {
                    case DataType.Block:
                    case DataType.Licence:
                        _options.Add(new LabeledAction(
                            "JALLATOR BD Book",
                            icon,
                            () => QuanorennLicenceDataModal.OpenLicenceModel(quanorennManager.GetLicenceData(DataType, NameRef, ContentId))));
                        break;
                }
            }

            // Whether the table row is offered depends on the data type and content key chosen in
            // the constructor; AttTableState decides add or remove.
            if (Singleton<ContentManager>.Instance.IsTableAttributeAvailable(DataTypeContentKeyVal.Key, DataTypeContentKeyVal.Value))
            {
                switch (AttTableState)
                {
                    case AttributeTableState.Add:
                        _options.Add(new LabeledAction(
                            "Add to attribute table",
                            icons.TableAdd, 
                            () => MainPanels.GetPanel<DataTablePanel>().OpenDataTablePanel(this)
                        ));
                        break;
                    case AttributeTableState.Remove:
                        _options.Add(new LabeledAction(
                            "Remove from table",
                            icons.TableRemove,
                            () => MainPanels.GetPanel<DataTablePanel>().DeleteRowInTableContainer(new List<MapObject> {this})
                        ));
                        break;
                }
            }

            // Geological surfaces get a settings submenu; every other type gets an export row
            // instead.
            switch (this)
            {
                case GeologicalSurface geologicalSurface:
                    _options.Add(new SubMenu("Surface settings", icons.SettingsPrimary,
                        UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<SurfaceSettingsPopup>, surfacePopup =>
                        {
                            if (surfacePopup is not SurfaceSettingsPopup popup) return;

                            popup.InitSurfaceSettingPopup(geologicalSurface);
                        }));
                    break;
                default:
                    _options.Add(new LabeledAction("Export", icons.Export, () => Singleton<ContentManager>.Instance.ExportMapObjectApi(new List<MapObject> { this }, NameRef)));
                    break;
            }

            _isRefreshingOptions = false;
            TryCallOptionsRefresh();
        }
        #endregion

        #region Utility

        private Vector3 GetActiveWorldPosition()
        {
            return GetWorldPosition(CameraManager.Instance.CurrentViewType);
        }

        /// <summary>
        /// Only the map view computes a position, from the bounding box's lat/lon; other view types
        /// return the origin.
        /// </summary>
        public Vector3 GetWorldPosition(ViewType viewType)
        {
            switch (viewType)
            {
                case ViewType.Map:
                    return MapManager.Instance.GeoToWorldPosition(BoundingBox.LatLonCoordinate.ToVector2D());

                case ViewType.Utm:
                    return Vector3.zero;
                case ViewType.Wellbore:
                    return Vector3.zero;
                default:
                    return Vector3.zero;
            }
        }
        #endregion

        #region Cluster

        /// <summary>
        /// Moves the visibility listener from the old cluster to the new one. Null is accepted and,
        /// for points with clustering on, makes the cluster gate false.
        /// </summary>
        public void SetClusterVisibility(ClusterVisibility clusterVisibility)
        {
            if (_clusterVisibility != null)
                _clusterVisibility.IsVisible.OnValueChanged -= RefreshCanGetVisualizerByClusters;

            if (clusterVisibility != null)
                clusterVisibility.IsVisible.OnValueChanged += RefreshCanGetVisualizerByClusters;

            _clusterVisibility = clusterVisibility;
            RefreshCanGetVisualizerByClusters();
        }
        #endregion

        /// <summary>
        /// Hook run on each data-source update; the base does nothing.
        /// </summary>
        protected virtual void CheckDependencies()
        {
        }

        #region Info Panel

        /// <summary>
        /// Clearing the pending flag makes OnGot ignore a response still in flight, and the stored
        /// callbacks are dropped.
        /// </summary>
        public void CancelInfoPanelView()
        {
            _infoPanelDataPending = false;
            _onGotInfoPanelData = null;
        }

        /// <summary>
        /// The callback is stored before the pending check, so a second caller while a request runs
        /// also gets the result. Only the first caller's onFailed is tied to the request.
        /// </summary>
        public void GetInfoPanelView(Action<IInfoPanelView> onGotInfoPanelView, Action onFailed)
        {
            _onGotInfoPanelData += onGotInfoPanelView;

            if (_infoPanelDataPending)
                return;

            _infoPanelDataPending = true;

            var filter = new SearchFilterDto(
                new QueryParameterDto(
                    "AND",
                    "ContentType",
                    "=",
                    ContentTypeConstants.InfoPanel),
                new QueryParameterDto(
                    "AND",
                    "ReferenceContentId",
                    "=",
                    ContentId));
            SessionManager.Instance.WebClient.Search(filter, OnComplete);

            void OnComplete(HTTPRequest request, HTTPResponse res)
            {
                OnGot(res, onFailed);
            }
        }

        /// <summary>
        /// Responses that arrive after CancelInfoPanelView, or after another response already
        /// cleared the flag, are dropped.
        /// </summary>
        private void OnGot(HTTPResponse response, Action onFailed)
        {
            if (!_infoPanelDataPending)
                return;

            _infoPanelDataPending = false;

            if (response.IsNonNullAndSuccess())
            {
                try
                {
                    var model = JsonConvert.DeserializeObject<GetInfoPanelFromCosmosModel>(response.DataAsText);

                    // Only the first result is used to build the view.
                    if (model.result != null && model.result.Length > 0)
                    {
                        var viewModelDto = model.result.First();

                        IInfoPanelView infoPanel = new GenericInfoPanelView(
                            new GenericInfoPanelViewModel(
                                viewModelDto.TabsViewModel.Name,
                                viewModelDto.TabsViewModel.DataType,
                                viewModelDto.TabsViewModel.Tabs));
                        // Callbacks are cleared after a successful delivery so a later request
                        // does not call them again.
                        _onGotInfoPanelData?.Invoke(infoPanel);
                        _onGotInfoPanelData = null;
                        return;
                    }

                    Debug.LogError($"Failed getting Info Panel data for: {Name}, id: {ContentId}. model.result is empty");
                    onFailed?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(
                        $"Failed parsing Info Panel data for: {Name}, id: {ContentId}. Potential parsing or data issue?\n{e}");
                    onFailed?.Invoke();
                }
            }
            else
            {
                Debug.LogError($"Failed getting Info Panel data for: {Name}. {response.FormatMessage()}");
                onFailed?.Invoke();
            }
        }

        /// <summary>
        /// Static form for objects known only by id: no merging of requests and no cancellation.
        /// Unlike the instance form it has no try/catch, so a parse error surfaces from the
        /// callback.
        /// </summary>
        public static void GetInfoPanelView(Guid mapObjectId, Action<IInfoPanelView> onGotInfoPanelView, Action onFailed = null)
        {
            var filter = new SearchFilterDto(
                new QueryParameterDto(
                    "AND",
                    "ContentType",
                    "=",
                    ContentTypeConstants.InfoPanel),
                new QueryParameterDto("AND",
                    "ReferenceContentId",
                    "=",
                    mapObjectId));
            SessionManager.Instance.WebClient.Search(filter, OnComplete);

            void OnComplete(HTTPRequest request, HTTPResponse response)
            {
                if (response.IsNonNullAndSuccess())
                {
                    var model = JsonConvert.DeserializeObject<GetInfoPanelFromCosmosModel>(response.DataAsText);

                    if (model.result != null && model.result.Length > 0)
                    {
                        var viewModelDto = model.result.First();
                        //From model.result to IInfoPanelView
                        IInfoPanelView infoPanel = new GenericInfoPanelView(
                            new GenericInfoPanelViewModel(
                                viewModelDto.TabsViewModel.Name,
                                viewModelDto.TabsViewModel.DataType,
                                viewModelDto.TabsViewModel.Tabs));
                        onGotInfoPanelView?.Invoke(infoPanel);
                        return;
                    }

                    Debug.LogError(
                        $"Failed getting Info Panel data for: id: {mapObjectId}. model.result is empty");
                    onFailed?.Invoke();
                    return;
                }

                Debug.LogError($"Failed getting infopanel data. {response.FormatMessage()}");
                onFailed?.Invoke();
            }
        }

        /// <summary>
        /// Raises OnDataChange, then asks the content manager to recompute the colour attribute
        /// value for this object on its layer.
        /// </summary>
        public void NotifyDataChange()
        {
            OnDataChange?.Invoke();
            Singleton<ContentManager>.Instance.GetColorAttrValForSingleMapObject(Layer as MapObjectSubLayer, this);
        }
        #endregion

        public Action OnDestroying { get; set; }
        public Action OnDataChange;
        public Action AttributeValUpdate;

        # region Clickable-interface

        /// <summary>
        /// Hover only toggles IsHovered; visual response is left to whatever watches it.
        /// </summary>
        void IClickable.HoverEnter()
        {
            IsHovered.Value = true;
        }

        void IClickable.Hover()
        {

        }

        void IClickable.HoverExit()
        {
            IsHovered.Value = false;
        }

        public void LongPress()
        {
            Debug.Log("Long pressed " + Name);
        }

        void IClickable.Click()
        {

        }

        /// <summary>
        /// Double-click goes through a virtual hook; the base opens the info panel.
        /// </summary>
        void IClickable.DoubleClick()
        {
            OnDoubleClick();
        }

        /// <summary>
        /// Moves the camera to a one-unit rectangle at the bounding box centre, taking world X and
        /// Z.
        /// </summary>
        void IClickable.ZoomToCommand()
        {
            var rect = new Rect(BoundingBox.CenterWorld.ToVector2xz(), Vector2.one);
            CameraManager.Instance.MoveToRect(rect);
        }

        protected virtual void OnDoubleClick()
        {
            OpenInfo();
        }

        private void ZoomTo()
        {
            CameraManager.Instance.FocusMapObject(this);
        }

        private void OpenInfo()
        {
            InfoPanel.OpenInfoPanel(this);
        }
        #endregion


        #region Geometry utility

        /// <summary>
        /// Tests only the geometry's vertices: a line whose segment passes near the point but has
        /// no vertex within radius returns false.
        /// </summary>
        public bool IntersectsGeoRadius(Vector2d latLongCoord, double radius)
        {
            var positions = Feature.Geometry.GetPositions();
            return positions.Select(position => position.ToVector2d())
                .Any(objectCoordinate => latLongCoord.GetGeoDistance(objectCoordinate) <= radius);
        }

        /// <summary>
        /// Lets a MapObject be passed where a MapObjectIdentifier is expected by wrapping it.
        /// </summary>
        public static implicit operator MapObjectIdentifier(MapObject mapObject)
            => new MapObjectIdentifier(mapObject);


        public abstract bool IntersectsGeo(Vector2 worldPosition, float pointSize);

        #endregion

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Listeners learn of removal through IsRemoved and OnDestroying before both are cleared,
        /// so they run once and cannot run again.
        /// </summary>
        public void Dispose()
        {
            IsRemoved.Value = true;
            OnDestroying?.Invoke();
            IsRemoved.RemoveAllListeners();
            OnDestroying = null;
        }

        public static readonly MapObject[] EmptyCollection = Array.Empty<MapObject>();

        /// <summary>
        /// Name separators for CompareNames.
        /// </summary>
        private static readonly char[] SplitChars = {'/', '-', ' '};


        /// <summary>
        /// Same instance gives 0; a null argument sorts before any object.
        /// </summary>
        public int Compare(MapObject x, MapObject y)
        {
            if(ReferenceEquals(x, y))
                return 0;
            
            if (y is null) return 1;
            if (x is null) return -1;
            
            return CompareNames(x.NameRef, y.NameRef);
        }

        public int CompareTo(MapObject other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// When either side has no resolved reference the two count as equal.
        /// </summary>
        public int Compare(IMapObjectIdentifier x, IMapObjectIdentifier y)
        {
            if (x?.Reference is not null && y?.Reference is not null)
                return Compare(x.Reference, y.Reference);

            return 0;
        }

        public int CompareTo(IMapObjectIdentifier other)
        {
            if (other?.Reference is not null)
                return CompareTo(other.Reference);

            return 0;
        }

        /// <summary>
        /// Splits both names into segments and compares the shared prefix. Equal text is skipped,
        /// two integers compare numerically, otherwise ordinal order decides. Example: "A-10" vs
        /// "A-9" gives 1 where ordinal order gives -1, and "01" equals "1". When all shared
        /// segments match, the name with more segments sorts later. Null names throw at Split.
        /// </summary>
        public static int CompareNames(string name1, string name2)
        {
            var name1Split = name1.Split(SplitChars);
            var name2Split = name2.Split(SplitChars);

            var compare = 0;

            for (var i = 0; i < Mathf.Min(name1Split.Length, name2Split.Length); i++)
            {
                if (name1Split[i] == name2Split[i])
                {
                    continue;
                }

                if (int.TryParse(name1Split[i], out var prefix1) && int.TryParse(name2Split[i], out var prefix2))
                {
                    if (prefix1 == prefix2)
                    {
                        continue;
                    }

                    if (prefix1 > prefix2)
                    {
                        return 1;
                    }

                    return -1;
                }

                return string.Compare(name1Split[i], name2Split[i], StringComparison.Ordinal);
            }

            if (name1Split.Length != name2Split.Length)
            {
                if (name1Split.Length > name2Split.Length)
                {
                    return 1;
                }

                return -1;
            }

            return compare;
        }

        /// <summary>
        /// True when the lowercased file name ends with any supported extension.
        /// </summary>
        private bool HasApprovedDocumentExtension(string fileName)
        {
            return FileExtensionUtils.SupportedFileExtensions.HasAny(fileName.ToLower().EndsWith);
        }
    }
}
