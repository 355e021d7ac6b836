using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Surfaces;
using EGIS.ShapeFileLib;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Debug = UnityEngine.Debug;

namespace Dorvorio.IO.utils
{
    /// <summary>
    /// Reads surface grid files (.xyz, .dat, .zmap, .tif, .tiff) for import. The grid is turned into
    /// an image with its raster metadata (ZMAP+ here, the others by the cloud), and the surface
    /// becomes one feature: its extent as outline, with the properties the surface import maps
    /// (name, id, type, UTM position, datum, domain, grid utilities). The raw file is kept, zipped,
    /// for the upload that follows.
    /// </summary>
    public static class SurfaceParser
    {
        /// <summary>
        /// A file that exists and is not empty is valid; it holds one surface in UTM coordinates.
        /// </summary>
        public static FileImportValidity CheckValidity(string path)
        {
            var validity = new FileImportValidity
            {
                NumberOfEntries = 1,
                GeometryType = ShapeType.Polygon,
                IsUtmCoordinates = true
            };
            validity.FilePath.Add(path);
            try
            {
                validity.IsValid = new FileInfo(path).Length > 0;
            }
            catch (Exception e)
            {
                Debug.LogError($"Surface import failed: {e.Message}.");
            }

            return validity;
        }

        /// <summary>
        /// onComplete gets the surface feature and no error, or an empty collection and the error.
        /// </summary>
        public static void ParseSurfaceFile(string path, string datum, int utmZone, Domain depthUnit,
            Action<FeatureCollection, string> onComplete)
        {
            var manager = DataManagerFactory.GetSurfaceManager();
            var contentId = Guid.NewGuid();
            var fileName = Path.GetFileName(path);
            var name = Path.GetFileNameWithoutExtension(path);

            try
            {
                var raw = manager.RemoveMetadataFromXyzFile(path);
                manager.SurfaceRawData[contentId] = manager.CreateZipFromByteArray(raw, fileName);

                if (Path.GetExtension(path).Equals(".zmap", StringComparison.OrdinalIgnoreCase))
                {
                    var image = (SurfaceOriginalPng)manager.LoadZmapPlusSurface(path, contentId);
                    onComplete?.Invoke(ToCollection(name, contentId, datum, utmZone, depthUnit, image.Metadata), null);
                    return;
                }

                manager.GetSurfaceMetaImageFile(contentId, raw, fileName, utmZone, false, datum, (result, success) =>
                {
                    var image = (SurfaceOriginalPng)result;
                    if (!success)
                    {
                        onComplete?.Invoke(new FeatureCollection(), image.ErrorMessage);
                        return;
                    }

                    onComplete?.Invoke(ToCollection(name, contentId, datum, utmZone, depthUnit, image.Metadata), null);
                });
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                onComplete?.Invoke(new FeatureCollection(), $"The surface file could not be read: {e.Message}");
            }
        }

        private static FeatureCollection ToCollection(string name, Guid contentId, string datum, int utmZone,
            Domain depthUnit, GdalMetaData metadata)
        {
            var corners = metadata.CornerCoordinates;
            var lowerLeft = ParseCorner(corners.LowerLeft);
            var upperRight = ParseCorner(corners.UpperRight);
            var center = ParseCorner(corners.Center);
            var size = metadata.Size.Split(',').Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();

            var utilities = new SurfaceCoordinateUtilities
            {
                MaxWidth = size[0],
                MaxHeight = size[1],
                MinValueDepth = (float)metadata.Band1_Statistics_Min,
                MaxValueDepth = (float)metadata.Band1_Statistics_Max,
                SurfaceBoundaries = new[] { lowerLeft[0], lowerLeft[1], upperRight[0], upperRight[1] }
            };

            var outline = new[]
            {
                new[] { lowerLeft[0], lowerLeft[1] }, new[] { upperRight[0], lowerLeft[1] },
                new[] { upperRight[0], upperRight[1] }, new[] { lowerLeft[0], upperRight[1] },
                new[] { lowerLeft[0], lowerLeft[1] }
            };
            var ring = new LineString(outline.Select(xy => ToPosition(xy[0], xy[1], datum, utmZone)).ToList());
            var geometry = new MultiPolygon(new List<Polygon> { new Polygon(new List<LineString> { ring }) });

            var properties = new Dictionary<string, object>
            {
                { "Name", name },
                { "ContentType", "Surface" },
                { "ContentId", contentId.ToString() },
                { "DataType", DataType.Surface.ToString() },
                { "UtmPosition", JsonConvert.SerializeObject(new UtmCoordinate(center[0], center[1], 0, utmZone)) },
                { "GeodeticDatum", datum },
                { "Domain", depthUnit.ToString() },
                { "SurfaceCoordinateUtilities", utilities }
            };
            return new FeatureCollection(new List<Feature> { new Feature(geometry, properties) });
        }

        /// <summary>
        /// WGS84 grids are in degrees (x longitude, y latitude); other grids are UTM in the zone.
        /// </summary>
        private static IPosition ToPosition(double x, double y, string datum, int utmZone) =>
            datum == "WGS84"
                ? new Position(y, x)
                : DotSpatialGeographicConversions.CreateWithDatum(datum).UtmToLatLon(x, y, utmZone);

        private static double[] ParseCorner(string corner) =>
            corner.Split(',').Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
    }
}
