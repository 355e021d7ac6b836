using System;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single Company object in the game.
    /// </summary>
    public class Company : AbstractPointMapObject
    {
        #region Override Fields
        
        public override DataType DataType => DataType.CompanyPoints;
        public override Action OnPropertiesUpdated { get; set; }
        /// <summary>
        /// Icon comes from the data type's sprite mapping rather than from the theme.
        /// </summary>
        public override Sprite Sprite => DataType.CompanyPoints.Sprite();

        #endregion

        public Company(Feature f, SubLayer layer) : base(f, layer) { } // We don't do anything but forward the feature to the parent class
    }
}
