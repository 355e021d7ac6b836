/*
 * Ties one data source loader to a lazily built main layer and a shared ContentState. The
 * constructor wires the loader's events: added data goes to the subclass's CreateOrUpdate, and the
 * loader's loading state is copied into State.Loading. Reaching Loaded then notifies
 * ContentManager. LoadData marks the content busy, waits for the source to initialize, builds the
 * layer, and starts loading. HasContent is recomputed from the layer's draw data only while not
 * busy. UnloadData tears down the layer, the subclass content and the loader, then resets the
 * state. Equality uses ContentId and ContentName.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.IO.DataSources;
using GeoJSON.Net.Feature;

namespace Dorvorio.Pres.Content
{
    public abstract class AbstractContent : IContent, IEquatable<AbstractContent>
    {
        public Guid ContentId { get; }
        public string ContentName { get; }
        public ContentState State { get; } = new ContentState();
        protected readonly IDataSourceLoader DataSourceLoader;
        public MainLayer Layer { get; private set; }
        public EditableMainLayerSettings MainLayerSettings { get; }
        public IEditableDataSource GetDataSource() => DataSourceLoader?.DataSource;
        public IEnumerable<IEditableSublayer> LoadedLayers => DataSourceLoader?.LoadedLayers;
        public Action OnUnloaded { get; set; }

        protected AbstractContent(string name, IDataSourceLoader dataSourceLoader)
        {
            ContentName = name;
            // With a loader, the id is taken from its data source. Without one, a fresh Guid is
            // made, so two loader-less instances never compare equal.
            ContentId = dataSourceLoader?.DataSource.ContentId ?? Guid.NewGuid();
            DataSourceLoader = dataSourceLoader;

            // Runs after the id and name are assigned, so whatever EnsureLayerSetting reads from
            // this already has them.
            MainLayerSettings = Startup.ApplicationSettings.UserPreferences.EnsureLayerSetting(this);

            if (DataSourceLoader != null)
            {
                // Data pushed by the loader goes to the subclass with checkForUpdate set to false.
                DataSourceLoader.OnDataAdded += (data, layer) => CreateOrUpdate(data, layer, false);
                // State.Loading mirrors the loader's loading state, so the Loaded handler below is
                // driven by the loader.
                DataSourceLoader.Loading.OnChanged += State.Loading.Set;

            }

            // Each busy change re-runs TryUpdateHasContent; in UnloadData this runs after Layer is
            // cleared, so HasContent becomes false.
            State.IsBusy.OnValueChanged += TryUpdateHasContent;

            State.Loading.OnChanged +=
                state =>
                {
                    // Every change reported as Loaded triggers a NotifyDataSourcesUpdated call;
                    // other states do nothing.
                    if (state == ContentLoadingState.Loaded) Singleton<ContentManager>.Instance.NotifyDataSourcesUpdated();
                };
        }

        /// <summary>
        /// GetLayer calls this at most once until UnloadData sets Layer back to null.
        /// </summary>
        protected abstract MainLayer LayerConstructor();

        /// <summary>
        /// Creates a new layer based on whether there is already a layer, and the dataType.
        /// </summary>
        /// <param name="name">The name of the sublayer</param>
        public void OverrideCreateSubLayer(string name, DataType dataType)
        {
            // GetLayer builds the main layer on first use, so a sublayer can be added before any
            // data has loaded.
            var customLayer = GetLayer() as MapObjectMainLayer;

            // A new Guid is made on each call, so two calls with the same name add two distinct
            // sublayers, both of kind MapObject.
            var newLayer = new Core.DataLayer.SubLayer(Guid.NewGuid(), name, string.Empty,
                new DataTypeInfo(dataType, DataKind.MapObject, string.Empty), null, null);

            customLayer.AddSubLayer(newLayer);
        }

        public static Guid Id(Feature feature)
        {
            // Throws if the feature has no "ContentId" property, or if its text is not a Guid.
            return Guid.Parse(feature.Properties["ContentId"].ToString());
        }

        private void TryUpdateHasContent()
        {
            // While busy the value is left unchanged; the next busy change runs this again. A null
            // layer gives false.
            if (!State.IsBusy)
            {
                State.HasContent.Value = Layer?.HasDrawData ?? false;
            }
        }

        private void UpdateLoadingProgress(LoadingProgress value)
        {
            // Reports of zero or negative percent are dropped, so the last positive progress stays
            // shown.
            if (value.Percent <= 0) return;

            State.DownloadProgress.Value = value;
        }

        /// <summary>
        /// Loads the data that should be visualized.
        /// In other words, loads data if there is new data and adds it to
        /// the map. 
        /// </summary> 
        public void LoadData(IEnumerable<IEditableSublayer> layers)
        {
            State.IsBusy.Value = true;

            // Deferred until the loader's source is initialized. GetLayer runs before LoadData so
            // the layer and its HasDrawData subscriptions exist before data arrives.
            DataSourceLoader.CallOnSourceInitialized(() =>
            {
                GetLayer();
                DataSourceLoader.LoadData(layers);
                DataSourceLoader.OnLoadProgress += UpdateLoadingProgress;
            });
        }

        protected MainLayer GetLayer()
        {
            // Lazy: once built, the same layer is returned until UnloadData clears it.
            if (Layer != null) return Layer;
            Layer = LayerConstructor();
            

            // Tools layers get no draw-data subscriptions; any type other than Tools or MapObject
            // throws.
            switch (Layer.Type)
            {
                case LayerType.Tools:
                    break;
                case LayerType.MapObject:
                    // Each child is cast to MapObjectSubLayer; a child of another type throws
                    // InvalidCastException.
                    foreach (var child in Layer.ChildLayers)
                    {
                        ((MapObjectSubLayer) child).HasDrawData.OnValueChanged += TryUpdateHasContent;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return Layer;
        }

        public void UnloadData()
        {
            State.IsBusy.Value = true;
            // The layer is deleted and cleared before busy is reset. The IsBusy change on the
            // later line therefore computes HasContent from a null layer. OnUnloaded runs last,
            // after the state is reset.
            Layer?.DeleteLayer();
            Layer = null;
            RemoveContent();
            DataSourceLoader.UnloadAll();
            State.IsBusy.Value = false;
            State.HasContent.Value = false;
            OnUnloaded?.Invoke();
        }

        public abstract void CreateOrUpdate(IEnumerable<Feature> features, IEditableSublayer layer, bool checkForUpdate);
        public abstract void RemoveContent();

        public bool Equals(AbstractContent other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equal when both id and name match. The object overload also requires the same
            // runtime type.
            return ContentId.Equals(other.ContentId) && ContentName == other.ContentName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AbstractContent) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR mixes the id into the name's hash. A null name
                // adds 0, so equal id and name always give equal hashes.
                return (ContentId.GetHashCode() * 397) ^ (ContentName != null ? ContentName.GetHashCode() : 0);
            }
        }
    }
}
