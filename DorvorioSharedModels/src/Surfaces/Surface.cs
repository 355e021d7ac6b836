/*
 * Holds a surface's fixed identity, set once through the constructor, next to descriptive
 * properties that a loader fills in afterwards through their setters. The outline is kept in a
 * private field and handed out only by GetMultiPolygon.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.Surfaces
{
    /// <summary>
    /// A gridded surface: its outline as multipolygon geometry, where it lies (UTM zone, datum,
    /// position) and what its values mean (domain, depth range, grid size, raster metadata).
    /// </summary>
    public class Surface : ISurface
    {
        private readonly MultiPolygon _geometry;

        public string Name { get; }
        public Guid ContentId { get; }
        public string ContentType { get; }
        public DataType DataType { get; }
        public int UtmZone { get; }
        public UtmCoordinate UtmPosition { get; set; }
        public Domain Domain { get; set; }
        public string GeodeticDatum { get; set; }
        public SurfaceCoordinateUtilities SurfaceCoordinateUtilities { get; set; }
        public Dictionary<string, object> SurfaceProperty { get; set; }
        public GdalMetaData Metadata { get; set; }
        public string OriginalImagePng { get; set; }

        public Surface(string name, Guid contentId, string contentType, DataType dataType, int utmZone,
            string geodeticDatum, MultiPolygon geometry)
        {
            Name = name;
            ContentId = contentId;
            ContentType = contentType;
            DataType = dataType;
            UtmZone = utmZone;
            GeodeticDatum = geodeticDatum;
            // The same instance is stored and later returned by GetMultiPolygon, so changes a
            // caller makes to it show in this surface; nothing is checked, so null is kept as
            // given.
            _geometry = geometry;
        }

        public MultiPolygon GetMultiPolygon() => _geometry;
    }
}
