/*
 * Polygon map object for application areas that holds an application year and an operator as
 * watchables alongside the inherited name. The constructor fills all three from the GeoJSON
 * feature through SetProperties and only then subscribes to the watchables. Any later change to
 * year or operator queues OnPropertiesUpdated for the next frame through the input handler.
 * SetProperties accepts only a feature whose id matches ContentId, and the nested Properties class
 * reads the raw values.
 */
using System;

using Dorvorio.Shared.Models.Internal.DataManagement;

using GeoJSON.Net.Feature;

using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single Application Area object in the game
    /// </summary>
    public class Application : AbstractPolygonMapObject
    {
        #region Public Fields

        /// <summary>
        /// Changes to the year and to the operator both lead to the deferred OnPropertiesUpdated
        /// call set up in the constructor.
        /// </summary>
        public readonly IntWatchable ApplicationYear = new IntWatchable();
        public readonly Watchable<string> Operator = new Watchable<string>();

        #endregion

        #region Override Fields
        
        public override DataType DataType => DataType.ApplicationArea;
        public override Action OnPropertiesUpdated { get; set; }
        
        #endregion


        public Application(Feature applicationArea, SubLayer layer) : base(applicationArea, layer)
        {
            // Runs before the subscriptions below, so these first assignments queue no deferred
            // update.
            SetProperties(applicationArea);

            // Both watchables of this object share one id, and the property callback is deferred to the next
            // frame instead of running inside a setter.
            void SuggestPropertyUpdate()
            => InputHandler.Instance.CallNextFrameId("application_area-properties-" + ContentId, () => OnPropertiesUpdated?.Invoke());

            ApplicationYear.OnValueChanged += SuggestPropertyUpdate;
            Operator.OnValueChanged += SuggestPropertyUpdate;
        }

        public override void SetProperties(Feature feature)
        {
            var featureId = PropertyKeys.GetId(feature);
            // A feature with a different id is rejected: the error is logged and none of the
            // values change.
            if (!featureId.Equals(ContentId))
            {
                Debug.LogError("You're trying to update an Application Areas' properties, but the id doesn't match");
                return;
            }

            // Each assignment can fire its watchable's OnValueChanged, and changes to year or
            // operator schedule the deferred callback.
            base.Name.Value               = PropertyKeys.GetName(feature);
            ApplicationYear.Value         = Properties.ApplicationYear(feature);
            Operator.Value                = Properties.Operator(feature);
        }

        public static class Properties
        {
            /// <summary>
            /// Throws when the year key is missing or its string form isn't an integer; a value
            /// whose text is 15 gives 15.
            /// </summary>
            public static int ApplicationYear(Feature feature) => int.Parse(feature.Properties[Keys.Year].ToString());
            public static string Operator(Feature feature) => TryGetValue(feature, Keys.Operator, "Not set");

            private static string TryGetValue(Feature feature, string key, string fallback)
            {
                // A missing key, a null value, or text that is null or empty all give the
                // fallback; for example an Operator of "" returns "Not set".
                if (!feature.Properties.TryGetValue(key, out object value) || value == null)
                    return fallback;

                string text = value.ToString();
                return string.IsNullOrEmpty(text) ? fallback : text;
            }

            public static class Keys
            {
                /// <summary>
                /// Property names looked up in the feature's Properties dictionary.
                /// </summary>
                public const string Year     = "ApplicationYear";
                public const string Operator = "Operator";
            }
        }
    }
}
