using System;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours;
using Dorvorio.Pres.MonoBehaviours.UI;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single DEEP SEA MINERAL object in the game.
    /// </summary>
    public class DeepSeaMineral : GeoJson.Models.AbstractPointMapObject
    {
        #region Override Fields
        
        public override DataType DataType => DataType.DeepSeaMineral;
        public override Action OnPropertiesUpdated { get; set; }
        /// <summary>
        /// Uses the theme's PossibleCoral icon; no separate deep sea mineral icon is read here. It
        /// is read on every access.
        /// </summary>
        public override Sprite Sprite => ApplicationSettings.Theme.UiStyle.DataTypeIcons.PossibleCoral;

        #endregion

        public DeepSeaMineral(Feature f, SubLayer layer) : base(f, layer) { } // We don't do anything but forward the feature to the parent class
    }
}
