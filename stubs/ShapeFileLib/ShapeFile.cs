// Stand-in for EGIS ShapeFileLib: a shapefile (.shp/.shx/.dbf) read through
// NetTopologySuite.IO.Esri.Shapefile; records, parts and attribute texts are held in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;

namespace EGIS.ShapeFileLib
{
    public class ShapeFile : IDisposable
    {
        private readonly List<ReadOnlyCollection<PointF[]>> _shapes = new List<ReadOnlyCollection<PointF[]>>();
        private readonly List<string[]> _values = new List<string[]>();
        private readonly string[] _fieldNames;

        /// <summary>Kept for the project's calls; records are always read into memory.</summary>
        public static bool MapFilesInMemory { get; set; }

        public ShapeFile(string path)
        {
            FilePath = path;
            using var reader = Shapefile.OpenRead(path);
            ShapeType = (ShapeType)(int)reader.ShapeType;
            var box = reader.BoundingBox;
            Extent = new RectangleD(box.MinX, box.MinY, box.Width, box.Height);
            _fieldNames = reader.Fields.Select(f => f.Name).ToArray();
            var descriptions = reader.Fields.Select(f => new DbfFieldDesc
            {
                FieldName = f.Name,
                FieldType = (char)f.FieldType,
                FieldLength = f.Length,
                DecimalCount = f.NumericScale
            }).ToArray();
            RenderSettings = new RenderSettings(new DbfReader(new DbfFileHeader(descriptions)));

            // Every record and attribute is read here, and the reader is closed when the
            // constructor ends, whereas EGIS ShapeFile reads records from its open files on
            // demand.
            while (reader.Read())
            {
                var parts = new List<PointF[]>();
                AddParts(reader.Geometry, parts);
                _shapes.Add(parts.AsReadOnly());
                _values.Add(reader.Fields.Select(f => ToText(f.Value)).ToArray());
            }
        }

        public string FilePath { get; }
        public ShapeType ShapeType { get; }
        public RectangleD Extent { get; }
        public RenderSettings RenderSettings { get; }
        public int RecordCount => _shapes.Count;

        /// <summary>
        /// The record's parts: a point, each point of a multipoint, each line, or each polygon ring
        /// (shell, then holes).
        /// </summary>
        public ReadOnlyCollection<PointF[]> GetShapeData(int recordIndex)
        {
            return _shapes[recordIndex];
        }

        public string[] GetAttributeFieldNames()
        {
            return (string[])_fieldNames.Clone();
        }

        /// <summary>The record's attributes as .dbf text (numbers in invariant culture, dates yyyyMMdd).</summary>
        public string[] GetAttributeFieldValues(int recordIndex)
        {
            return (string[])_values[recordIndex].Clone();
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        private static void AddParts(Geometry geometry, List<PointF[]> parts)
        {
            switch (geometry)
            {
                case null:
                    return;
                case Polygon polygon:
                    AddRing(polygon.ExteriorRing, parts);
                    foreach (var hole in polygon.InteriorRings) AddRing(hole, parts);
                    return;
                case GeometryCollection collection:
                    foreach (var member in collection.Geometries) AddParts(member, parts);
                    return;
                default:
                    AddRing(geometry, parts);
                    return;
            }
        }

        private static void AddRing(Geometry line, List<PointF[]> parts)
        {
            if (!line.IsEmpty)
            {
                parts.Add(line.Coordinates.Select(c => new PointF((float)c.X, (float)c.Y)).ToArray());
            }
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case DateTime date: return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case bool flag: return flag ? "T" : "F";
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
