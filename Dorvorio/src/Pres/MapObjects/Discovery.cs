/*
 * Polygon map object for discoveries that reads a field name (default "N/A") and a hydrocarbon
 * type from its GeoJSON feature and sets depth to zero. It hooks RefreshOptions to the licence
 * manager's field-data event and removes that hook when the object is being destroyed. The Field
 * property has a private setter and is not assigned here. The nested Properties helpers index the
 * feature directly, so unlike the FieldName lookup in the constructor they throw when a key is
 * absent.
 */
using System;
using GeoJSON.Net.Feature;

using Dorvorio.Core.Managers;
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.IO.utils;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MapObjects.Utils;
using Dorvorio.Pres.Utils;


namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single Discovery object in the game.
    /// </summary>
    public class Discovery : AbstractPolygonMapObject
    {
        #region Override Fields
        
        public override DataType DataType => DataType.Discovery;
        public override Action OnPropertiesUpdated { get; set; }
        
        #endregion

        #region Public Fields

        public string FieldName { get; }
        public Field Field { get; private set; }
        public float Depth { get; }
        public string HcType { get; }
        
        #endregion

        public Discovery(
            Feature discovery, 
            SubLayer layer)
            : base(discovery, layer)
        {
            // GetPropertyIfExists supplies "N/A" when the feature has no FieldName value.
            FieldName = Shared.Models.GeoJson.Utils.FeatureExtensions.GetPropertyIfExists(discovery, "FieldName", "N/A");
            HcType = discovery.TryGetPropertyWithName("HcType");
            Depth = 0;

            // The licence manager's event holds a delegate to this object and keeps it reachable
            // until the object is disposed.
            DataManagerFactory.GetJallatorLicenceManager().OnFieldDataLoaded += RefreshOptions;
            // Removal works because RefreshOptions on the same instance forms a delegate equal to
            // the one added above.
            OnDestroying += () => DataManagerFactory.GetJallatorLicenceManager().OnFieldDataLoaded -= RefreshOptions;
        }

        /// <summary>
        /// Left empty, so this type adds no dependency checks of its own.
        /// </summary>
        protected override void CheckDependencies()
        {
        }

        public static class Properties
        {
            // NPD Properties
            public static string Name(Feature feature)                  => feature.Properties[Keys.Name].ToString();
            /// <summary>
            /// Each helper calls ToString on the indexed value, so a missing key or a null value
            /// throws.
            /// </summary>
            public static string DiscoveryWellbore(Feature feature)     => feature.Properties[Keys.DiscoveryWellbore].ToString();
            public static string FieldName(Feature feature)             => feature.Properties[Keys.FieldName].ToString();
            public static string HydrocarbonType(Feature feature)       => feature.Properties[Keys.HydrocarbonType].ToString();
            // NPD Properties


            
            public static class Keys
            {
                // NPD Keys
                public static readonly string Name = "Name";
                public static readonly string DiscoveryWellbore = "Wellbore";
                /// <summary>
                /// Same name as the literal the constructor reads into FieldName.
                /// </summary>
                public static readonly string FieldName = "FieldName";
                /// <summary>
                /// Matches the "HcType" name the constructor reads into HcType.
                /// </summary>
                public static readonly string HydrocarbonType = "HcType";
            }
        }


    }
}
