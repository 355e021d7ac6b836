/*
 * Polygon map object for APA areas; it sets DataType to ApaArea and passes the feature and
 * sub-layer on to the polygon base class.
 */
using System;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Internal.DataManagement;

using GeoJSON.Net.Feature;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single APA object in the game.
    /// </summary>
    public class ApaArea : AbstractPolygonMapObject
    {
        public override DataType DataType => DataType.ApaArea;
        public override Action OnPropertiesUpdated { get; set; }

        public ApaArea(Feature f, SubLayer layer) : base(f, layer) { }
    }
}
