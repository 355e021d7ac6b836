/*
 * Point map object for corals; it sets DataType to Coral and draws its icon from the current
 * theme's data-type icons.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single Coral object in the game.
    /// </summary>
    public class Coral : AbstractPointMapObject
    {
        #region Override Fields

        public override DataType DataType => DataType.Coral;
        public override Action OnPropertiesUpdated { get; set; }
        /// <summary>
        /// Read from ApplicationSettings on every access instead of being cached.
        /// </summary>
        public override Sprite Sprite => ApplicationSettings.Theme.UiStyle.DataTypeIcons.Coral;

        #endregion

        public Coral(Feature f, SubLayer layer) : base(f, layer) { }
    }
}
