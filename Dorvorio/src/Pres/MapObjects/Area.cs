/*
 * Polygon map object whose DataType is chosen by the caller in the constructor, so one class can
 * stand for several polygon data types.
 */
using System;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

using GeoJSON.Net.Feature;

namespace Dorvorio.Pres.MapObjects
{
    public class Area : AbstractPolygonMapObject
    {
        public override DataType DataType { get; }
        public override Action OnPropertiesUpdated { get; set; }

        public Area(Feature f, SubLayer layer, DataType dataType) : base(f, layer) { DataType = dataType; }
    }
}
