/*
 * Polygon map object for BAA areas; it sets DataType to Baa through a property initializer and
 * passes the feature and sub-layer straight to the polygon base constructor.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MapObjects.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a BAA Area. 
    /// https://www.regjeringen.no/no/aktuelt/norge-apner-for-mer-utvinning/id2669934/
    /// </summary>
    public class Baa : AbstractPolygonMapObject
    {
        public override DataType DataType { get; } = DataType.Baa;
        public override Action OnPropertiesUpdated { get; set; }
        
        public Baa(
            Feature f, 
            SubLayer layer) : base(f, layer)
        {
        }
    }
}
