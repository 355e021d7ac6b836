using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Shared.Models.Surfaces
{
    /// <summary>
    /// Builds surfaces from a GeoJSON feature (the surface's properties and its outline), from the
    /// stored raw item ("Geometry" and the id under ReferenceContentId), or from files of either.
    /// </summary>
    public class SurfaceIoJson : ISurfaceIo
    {
        /// <summary>
        /// Every .json, .geojson and .txt file of the folder, or the one file given.
        /// </summary>
        public IList<ISurface> LoadAll(string source)
        {
            if (!Directory.Exists(source)) return new List<ISurface> { LoadFromFile(source) };

            return Directory.GetFiles(source)
                .Where(f => new[] { ".json", ".geojson", ".txt" }.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(LoadFromFile)
                .ToList();
        }

        public ISurface LoadFromFile(string source) => LoadFromText(File.ReadAllText(source));

        public ISurface LoadFromText(string text)
        {
            var feature = JsonConvert.DeserializeObject<Feature>(text);
            return FromProperties(feature.Properties, feature.Geometry.ToMultiPolygon(), null);
        }

        public ISurface LoadFromRawDataCosmos(string text)
        {
            var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(text);
            if (raw == null) return null;

            var geometry = JsonConvert.DeserializeObject<IGeometryObject>(raw["Geometry"].ToString());
            var contentId = Guid.Parse(raw["ReferenceContentId"].ToString());
            return FromProperties(raw, geometry.ToMultiPolygon(), contentId);
        }

        /// <summary>
        /// A missing ContentId gets a fresh one; a missing zone is taken from UtmPosition.
        /// </summary>
        private static ISurface FromProperties(IDictionary<string, object> props, MultiPolygon geometry, Guid? contentId)
        {
            var position = Read<UtmCoordinate>(props, "UtmPosition");
            var id = contentId ?? (Guid.TryParse(Read<string>(props, "ContentId"), out var parsed) ? parsed : Guid.NewGuid());
            var dataType = Enum.TryParse(Read<string>(props, "DataType"), out DataType type) ? type : DataType.Surface;
            var zone = props.ContainsKey("UtmZone") ? Read<int>(props, "UtmZone") : position?.UtmZone ?? 0;

            return new Surface(Read<string>(props, "Name") ?? "N/A", id, Read<string>(props, "ContentType") ?? "Surface",
                dataType, zone, Read<string>(props, "GeodeticDatum"), geometry)
            {
                UtmPosition = position,
                Domain = Enum.TryParse(Read<string>(props, "Domain"), out Domain domain) ? domain : Domain.Unknown,
                SurfaceCoordinateUtilities = Read<SurfaceCoordinateUtilities>(props, "SurfaceCoordinateUtilities"),
                SurfaceProperty = Read<Dictionary<string, object>>(props, "SurfaceProperty"),
                Metadata = Read<GdalMetaData>(props, "Metadata"),
                OriginalImagePng = Read<string>(props, "OriginalImagePng")
            };
        }

        /// <summary>
        /// A value is taken as it is stored, or as JSON text of it; absent or null gives default.
        /// </summary>
        private static T Read<T>(IDictionary<string, object> props, string key)
        {
            if (!props.TryGetValue(key, out var value) || value == null) return default;
            var token = value as JToken ?? JToken.FromObject(value);
            if (token.Type == JTokenType.Null) return default;
            if (token.Type == JTokenType.String && typeof(T) != typeof(string) && ((string)token).TrimStart().StartsWith("{"))
                token = JToken.Parse((string)token);
            return token.ToObject<T>();
        }
    }
}
