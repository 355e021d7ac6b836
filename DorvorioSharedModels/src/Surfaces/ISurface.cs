/*
 * Surface with multipolygon geometry and a content type and id, carrying a UTM zone and position,
 * a geodetic datum, metadata and an image string. Name, DataType and UtmZone are read-only, and
 * the rest can be set, including a free-form SurfaceProperty dictionary.
 */
using System.Collections.Generic;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.Surfaces
{
    public interface ISurface: IMultiPolygonObject, IContentModel
    {
        string Name { get; }
        DataType DataType { get; }
        int UtmZone { get; }
        UtmCoordinate UtmPosition { get; set; }
        Domain Domain { get; set; }
        string GeodeticDatum { get; set; }
        SurfaceCoordinateUtilities SurfaceCoordinateUtilities { get; set; }
        Dictionary<string, object> SurfaceProperty { get; set; }
        GdalMetaData Metadata { get; set; }
        string OriginalImagePng { get; set; }
    }
}
