using System;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Internal.DataManagement;

using GeoJSON.Net.Feature;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single Concession Area object in the game.
    /// </summary>
    public class ConcessionArea : AbstractPolygonMapObject
    {
        public override DataType DataType => DataType.Concession;
        public override Action OnPropertiesUpdated { get; set; }

        public ConcessionArea(Feature f, SubLayer layer) : base(f, layer) { }
    }
}
