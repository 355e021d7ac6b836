/*
 * Polygon map object for blocks; it sets DataType to Block and forwards the feature and sub-layer
 * to the base.
 */
using System;

using Dorvorio.Shared.Models.Internal.DataManagement;

using GeoJSON.Net.Feature;

using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Layers;

namespace Dorvorio.Pres.MapObjects
{
    public class Block : AbstractPolygonMapObject
    {
        public override DataType DataType => DataType.Block;
        public override Action OnPropertiesUpdated { get; set; }
        
        public Block(Feature f, SubLayer layer) : base (f, layer) { }
    }
}
