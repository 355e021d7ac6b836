// Stands in for GeoJSON.Net (not served by NuGet): reads and writes geometries as GeoJSON through Json.NET.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// Writes a geometry as {"type": ..., "coordinates": ...} (positions as [lon, lat(, alt)]) and reads
    /// one back by its "type"; reading into a geometry class of another type throws.
    /// </summary>
    internal class GeometryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IGeometryObject).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return null;
            }

            var geometry = Read(token);
            if (!objectType.IsInstanceOfType(geometry))
            {
                throw new JsonSerializationException($"A {geometry.Type} cannot be read as {objectType.Name}.");
            }

            return geometry;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            Write(writer, (IGeometryObject)value);
        }

        private static IGeometryObject Read(JToken token)
        {
            if (!(token is JObject obj))
            {
                throw new JsonSerializationException("A GeoJSON geometry must be an object.");
            }

            var typeName = obj["type"]?.Value<string>();
            if (!Enum.TryParse(typeName, true, out GeoJSONObjectType type))
            {
                throw new JsonSerializationException($"Unknown GeoJSON geometry type '{typeName}'.");
            }

            if (type == GeoJSONObjectType.GeometryCollection)
            {
                var geometries = obj["geometries"] as JArray ?? new JArray();
                return new GeometryCollection(geometries.Select(Read));
            }

            var coordinates = obj["coordinates"];
            switch (type)
            {
                case GeoJSONObjectType.Point:
                    return new Point(ReadPosition(coordinates));
                case GeoJSONObjectType.MultiPoint:
                    return new MultiPoint(Items(coordinates).Select(p => new Point(ReadPosition(p))));
                case GeoJSONObjectType.LineString:
                    return ReadLineString(coordinates);
                case GeoJSONObjectType.MultiLineString:
                    return new MultiLineString(Items(coordinates).Select(ReadLineString));
                case GeoJSONObjectType.Polygon:
                    return ReadPolygon(coordinates);
                case GeoJSONObjectType.MultiPolygon:
                    return new MultiPolygon(Items(coordinates).Select(ReadPolygon));
                default:
                    throw new JsonSerializationException($"{type} is not a geometry.");
            }
        }

        private static IEnumerable<JToken> Items(JToken token)
        {
            if (!(token is JArray array))
            {
                throw new JsonSerializationException("GeoJSON coordinates must be arrays.");
            }

            return array;
        }

        private static IPosition ReadPosition(JToken token)
        {
            var values = Items(token).ToList();
            if (values.Count < 2 || values.Any(v => v.Type != JTokenType.Float && v.Type != JTokenType.Integer))
            {
                throw new JsonSerializationException("A GeoJSON position must hold two or three numbers.");
            }

            var longitude = values[0].Value<double>();
            var latitude = values[1].Value<double>();
            double? altitude = values.Count > 2 ? values[2].Value<double>() : (double?)null;
            return new Position(latitude, longitude, altitude);
        }

        private static LineString ReadLineString(JToken token)
        {
            // Any number of positions, even none, makes a line here, because this stub's
            // LineString accepts them all. GeoJSON.Net's LineString throws for fewer than two
            // positions.
            return new LineString(Items(token).Select(ReadPosition));
        }

        private static Polygon ReadPolygon(JToken token)
        {
            return new Polygon(Items(token).Select(ReadLineString));
        }

        private static void Write(JsonWriter writer, IGeometryObject geometry)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("type");
            writer.WriteValue(geometry.Type.ToString());
            if (geometry is GeometryCollection collection)
            {
                writer.WritePropertyName("geometries");
                writer.WriteStartArray();
                foreach (var item in collection.Geometries)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WritePropertyName("coordinates");
                WriteCoordinates(writer, geometry);
            }
            writer.WriteEndObject();
        }

        private static void WriteCoordinates(JsonWriter writer, IGeometryObject geometry)
        {
            switch (geometry)
            {
                case Point point:
                    WritePosition(writer, point.Coordinates);
                    return;
                case MultiPoint multiPoint:
                    WriteArray(writer, multiPoint.Coordinates, p => WritePosition(writer, p.Coordinates));
                    return;
                case LineString lineString:
                    WriteArray(writer, lineString.Coordinates, p => WritePosition(writer, p));
                    return;
                case MultiPartGeometry<LineString> lines: // a MultiLineString or a Polygon
                    WriteArray(writer, lines.Coordinates, l => WriteCoordinates(writer, l));
                    return;
                case MultiPolygon multiPolygon:
                    WriteArray(writer, multiPolygon.Coordinates, p => WriteCoordinates(writer, p));
                    return;
                default:
                    throw new JsonSerializationException($"{geometry.Type} cannot be written as a geometry.");
            }
        }

        private static void WriteArray<T>(JsonWriter writer, IEnumerable<T> items, Action<T> writeItem)
        {
            writer.WriteStartArray();
            foreach (var item in items)
            {
                writeItem(item);
            }
            writer.WriteEndArray();
        }

        private static void WritePosition(JsonWriter writer, IPosition position)
        {
            writer.WriteStartArray();
            writer.WriteValue(position.Longitude);
            writer.WriteValue(position.Latitude);
            if (position.Altitude.HasValue)
            {
                writer.WriteValue(position.Altitude.Value);
            }
            writer.WriteEndArray();
        }
    }
}
