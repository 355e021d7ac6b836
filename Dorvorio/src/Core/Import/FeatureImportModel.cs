/*
 * Holds one GeoJSON feature being imported, together with watchable UI state: name, preview state,
 * include flag, error, existing-name flag, load flag and loader. The Name watchable starts from
 * the feature's Name property and writes later changes back into that property. Any change to
 * Include raises the static OnAnyIncludeChanged hook.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson.Utils;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;

namespace Dorvorio.Core.Import
{
    public class FeatureImportModel
    {
        /// <summary>
        /// Static, so one subscriber list is shared by every instance.
        /// </summary>
        public static Action OnAnyIncludeChanged = null;
        public Feature Feature { get; private set; }
        /// <summary>
        /// Id and ContainsGeometry both dereference Feature, so check IsValid first when the
        /// feature may be null.
        /// </summary>
        public Guid Id => Feature.GetContentId();
        public readonly StringWatchable Name = new StringWatchable();
        public readonly SWatchable<PreviewState> PreviewState = new SWatchable<PreviewState>(Pres.MonoBehaviours.UI.Modals.PreviewState.None);

        public readonly BoolWatchable Include = new BoolWatchable(true);
        public readonly StringWatchable Error = new StringWatchable();
        public readonly BoolWatchable ProfileNameExist = new BoolWatchable(false);
        public readonly BoolWatchable FeatureLoaded = new BoolWatchable(false);
        public readonly Watchable<FeatureImportLoader> Loader = new Watchable<FeatureImportLoader>();
        public bool IsProfileNameEmpty = false;

        public bool IsValid => Feature != null;
        public bool ContainsGeometry => Feature.Geometry != null;

        public FeatureImportModel(Feature feature)
        {
            // SetFeature runs before the Name handler is attached, so loading the initial name is
            // not written back into the feature.
            SetFeature(feature);
            Name.OnChanged += SynchNameToFeature;
            Include.OnValueChanged += () => OnAnyIncludeChanged?.Invoke();
        }

        internal void SetFeature(Feature feature)
        {
            Feature = feature;
            if (feature == null)
                return;
            // A missing Name key leaves Name unchanged, and a null property value becomes an empty
            // string.
            if (feature.Properties.TryGetValue("Name", out var name))
                Name.Value = name?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Set the <see cref="Feature"/>'s name
        /// </summary>
        /// <param name="name">Name to set</param>
        private void SynchNameToFeature(string name)
        {
            if (Feature == null)
                return;
            Feature.Properties["Name"] = name;
        }
    }
}
