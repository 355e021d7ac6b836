/*
 * Reads ESRI shapefiles through EGIS.ShapeFileLib and turns them into GeoJSON.Net features, either
 * for a pre-import check or for a full conversion. CheckValidity opens the file, counts records
 * and guesses from coordinate size whether points are UTM. When a sibling .prj exists, it parses
 * that file with ProjNet into a static projected system and summarises it as text. ParseFile pairs
 * each record's DBF field names with trimmed values and passes the record's parts to GetGeometry,
 * which converts UTM parts to latitude/longitude and picks a builder by shape type.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;using System.Linq;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using EGIS.ShapeFileLib;
using Dorvorio.Core.Util.GeographicConversions;
using ProjNet.CoordinateSystems;
using UnityEngine;
using System.IO;
using Point = GeoJSON.Net.Geometry.Point;

#endregion

namespace Dorvorio.IO.utils
{
    public static class ShapeParser
    {
        /// <summary>
        /// Accumulated readable description of the file (extent, counts, DBF fields); ParseFile
        /// resets it, while CheckValidity only appends to it.
        /// </summary>
        private static string _rtbShapeFileAttributes;
        /// <summary>
        /// Static shared state: ParseProjectFile writes the parsed .prj here, and CheckValidity
        /// reads it right after, so the value stays until the next parse.
        /// </summary>
        private static ProjectedCoordinateSystem _projectedCoordinateSystem;
        
        public static FileImportValidity CheckValidity(string path){
            var validity = new FileImportValidity();
            ShapeFile.MapFilesInMemory = true;

            // Constructed outside the try, so a failure to open the file propagates to the caller
            // instead of producing an invalid result.
            var sf = new ShapeFile(path);

            try
            {
                // add the path to the list of sources.
                validity.NumberOfEntries = sf.RecordCount;
                validity.FilePath.Add(path);
                validity.GeometryType = sf.ShapeType;

                // Display information about the .dbf file
                var dbreader = sf.RenderSettings.DbfReader;

                _rtbShapeFileAttributes += "\n--- DBF Field Descriptions ---\n";

                // Iterate through shape file's record values
                for (var i = 0; i < sf.RecordCount; i++) {
                    var properties = new System.Collections.Generic.Dictionary<string, dynamic>();

                    // Get the attribute values for this record index
                    var fieldNames = sf.GetAttributeFieldNames();
                    var fieldValues = sf.GetAttributeFieldValues(i);

                    // Add the name and value pair to the dictionary
                    for (var j = 0; j < fieldNames.Length; j++) properties.Add(fieldNames[j], fieldValues[j].Trim());

                    ReadOnlyCollection<PointF[]> geoData = sf.GetShapeData(i);

                    // The flag is overwritten for every part, so it ends up reflecting the first
                    // point of the last part of the last record.
                    for (int j = 0; j < geoData.Count; j++)
                    {
                        PointF[] points = geoData[j];
                        var point1 = points.First();
                          // Geographic degrees stay within 180, so a larger X or Y, such as an
                          // easting of 500000, is taken to be a UTM coordinate.
                          validity.IsUtmCoordinates = point1.X > 180 || point1.Y > 180;
                    }
                }

                if (FolderHasProjectFile(path))
                {
                    var projectFilePath = GetProjectFilePath(path);
                    ParseProjectFile(projectFilePath);

                    // The as-cast in ParseProjectFile gives null for WKT that is not a projected
                    // system, so such a file counts as having no project file.
                    if (_projectedCoordinateSystem != null)
                    {
                        validity.HasProjectFile = true;
                    }
                }

                if (validity.HasProjectFile)
                {
                    var authority = _projectedCoordinateSystem.Name.Replace("_", " ");
                    // Builds a readable multi-line summary rather than WKT: name and projection
                    // class with underscores turned into spaces, then authority and code, then
                    // ellipsoid name.
                    validity.CoordinateSystemWKT = authority + "\nProjection: "
                                                             + _projectedCoordinateSystem.Projection.ClassName.Replace("_", " ")
                                                             + "\n"
                                                             + string.Format("Authority: {0} {1}\n",
                                                                 _projectedCoordinateSystem.Authority,
                                                                 _projectedCoordinateSystem.AuthorityCode)
                                                             + "Spheroid: " + _projectedCoordinateSystem.HorizontalDatum.Ellipsoid.Name +
                                                             "\n";
                }
                else
                {
                    validity.HasProjectFile = false;
                    validity.CoordinateSystemWKT = "CoordinateSystem info missing.";
                }
            }
            catch (Exception e)
            {
                // Any failure while reading records or parsing the .prj is logged, not thrown, and
                // marks the file invalid; the finally block still closes the file before this
                // return.
                validity.IsValid = false;
                Debug.LogError("Shape import failed: " + e.Message + ".");
                return validity;
            }
            finally
            {
                sf.Close();
                sf.Dispose();
            }

            validity.IsValid = true;
            return validity;
        }

        static bool FolderHasProjectFile(string path)
        {
            var folder = Path.GetDirectoryName(path);
            var mainFileName = Path.GetFileNameWithoutExtension(path);
            
            if (folder != null)
            {
                var files = Directory.GetFiles(folder);
                // Matches any file in the folder whose full path contains the base name and ends
                // with ".prj" (case-sensitive), so roads.prj and roads_v2.prj both qualify for
                // roads.shp.
                if(files.Any(x => x.Contains(mainFileName) && x.EndsWith(".prj"))){
                    return true;
                }
            }

            return false;
        }
        
        static string GetProjectFilePath(string path)
        {
            var folder = Path.GetDirectoryName(path);
            var mainFileName = Path.GetFileNameWithoutExtension(path);
            // First throws when nothing matches, which is why CheckValidity calls
            // FolderHasProjectFile beforehand.
            var projectFilePath = Directory.GetFiles(folder).First(x =>
                x.Contains(mainFileName)
                && x.EndsWith(".prj"));

            return projectFilePath;
        }

        static void ParseProjectFile(string source){
            var projectText = File.ReadAllText(source);
            
            var csFactory = new CoordinateSystemFactory();
            
            projectText = TryFixEpsgCode(projectText);

            _projectedCoordinateSystem = csFactory.CreateFromWkt(projectText) as ProjectedCoordinateSystem;
        }
        
        static string TryFixEpsgCode(string projectText)
        {
            if(projectText.Contains("EPSG"))
            {
                // Splitting on '[' isolates bracketed segments; AUTHORITY["EPSG",4326]] yields the
                // segment "EPSG",4326]].
                var projectTextArr = projectText.Split('[');
                var newText = "";
                var arrIndex = 0;
                
                
                foreach(var text in projectTextArr)
                {
                    if(text.Contains("EPSG")){
                        arrIndex = Array.FindIndex(projectTextArr, x => x.Equals(text));
                        // Takes the text after the last comma and trims the closing brackets, so
                        // 4326]] gives 4326, which becomes "4326"; an already quoted code stays
                        // unchanged.
                        var epsgCode = text.Split(',').Last().Trim(']');
                        var fixedECode = epsgCode.StartsWith("\"") ? epsgCode : "\"" + epsgCode + "\"";
                        newText = text.Replace(epsgCode, fixedECode);
                    }
                }
                
                // Only the last matching segment's rewrite is stored, placed at the index of the
                // first segment equal to it; the Join below restores the '[' separators.
                projectTextArr[arrIndex] = newText;
                
                return String.Join("[", projectTextArr);
            }

            return projectText;
        }

        public static FeatureCollection ParseFile(string path, string datum, int utmZone) {
            ShapeFile.MapFilesInMemory = true;
            _rtbShapeFileAttributes = string.Empty;
            var isPolygonType = true;
            
            var geoJsonFeatureCollection = new FeatureCollection();

            // There is no catch here, so read or conversion errors reach the caller once the
            // finally block has closed the file.
            var sf = new ShapeFile(path);

            try
            {
                // display some info about the shape file
                _rtbShapeFileAttributes += "File Path " + sf.FilePath + " \n";

                _rtbShapeFileAttributes += String.Format("Extent: {0}\n", sf.Extent);
                _rtbShapeFileAttributes += String.Format("Num Shapes: {0}\n", sf.RecordCount);
                _rtbShapeFileAttributes += String.Format("Shape Type: {0}\n", sf.ShapeType);


                // Display information about the .dbf file
                DbfReader dbreader = sf.RenderSettings.DbfReader;
                _rtbShapeFileAttributes += "\n--- DBF Field Descriptions ---\n";
                DbfFieldDesc[] dbfdesc = dbreader.DbfRecordHeader.GetFieldDescriptions();
                foreach (DbfFieldDesc field in dbfdesc)
                {
                    _rtbShapeFileAttributes += field.ToString() + "\n";
                }


                // Iterate through shape file's record values
                for (var i = 0; i < sf.RecordCount; i += 1) {
                    // Each record gets its own dictionary; Add throws on duplicate field names,
                    // and every value is kept as a trimmed string.
                    var properties = new System.Collections.Generic.Dictionary<string, dynamic>();

                    // Get the attribute values for this record index
                    var fieldNames = sf.GetAttributeFieldNames();
                    var fieldValues = sf.GetAttributeFieldValues(i);

                    // Add the name and value pair to the dictionary
                    for (var j = 0; j < fieldNames.Length; j++) properties.Add(fieldNames[j], fieldValues[j].Trim());

                    var geoType = sf.ShapeType;
                    var geoData = sf.GetShapeData(i);
                    // The file-wide shape type decides the geometry kind for every record; datum
                    // and utmZone matter only for parts detected as UTM.
                    var geometry = GetGeometry(geoType, geoData, datum, utmZone);
                    geoJsonFeatureCollection.Features.Add(new Feature(geometry, properties));
                }
                
                if (isPolygonType)
                {
                    isPolygonType = sf.ShapeType == ShapeType.PolygonZ || sf.ShapeType == ShapeType.PointZ;
                }
            }
            finally
            {
                sf.Close();
                sf.Dispose();
            }

            return geoJsonFeatureCollection;
        }

        private static IGeometryObject GetGeometry(ShapeType geoType, IReadOnlyCollection<PointF[]> geoData, string datum, int utmZone) {
            try {
                var geos = new List<List<IPosition>>();

                // convert the shape data into usable format
                // geoData is structured like...
                // List<PointF>
                // List<PointF> -> List<IPosition>
                // List<List<PointF> -> List<List<IPosition>>
                foreach (PointF[] points in geoData)
                {
                    var geo = new List<IPosition>();

                    var point1 = points.First();
                    // Detection runs per part on its first point only, so a part is converted
                    // either entirely or not at all.
                    bool isUTMLatLon0 = point1.X > 180 || point1.Y > 180;

                    foreach (PointF point in points)
                    {

                        double newLat = 0;
                        double newLong = 0;
                        if (isUTMLatLon0)
                        {
                            var latLon = DotSpatialGeographicConversions.CreateWithDatum(datum).
                                UtmToLatLon(point.X, point.Y, utmZone);
                            newLat = latLon.Latitude;
                            newLong = latLon.Longitude;
                        }
                        else { 

                            // Stored X is longitude and Y is latitude, and they are swapped here
                            // because Position takes latitude first.
                            newLat = point.Y;
                            newLong = point.X;
                        }

                        var iGeo = new Position(newLat, newLong);
                        geo.Add(iGeo);
                    }
                    geos.Add(geo);
                }

                // PolyLine types:
                //  if .Count > 1 use getMultiLineString
                //  else use GetLineString

                // Polygon types:
                //  if .Count > 1 use GetMultiPolygon
                //  else use GetPolygon

                switch (geoType) {
                    case ShapeType.NullType: return null;

                    case ShapeType.Point:
                    case ShapeType.PointZ:
                    case ShapeType.PointM:
                        return GetPoint(geos);

                    case ShapeType.MultiPoint:
                    case ShapeType.MultiPointZ:
                        return GetMultiPoint(geos);

                    case ShapeType.PolyLine:
                    case ShapeType.PolyLineZ:
                        if (geos.Count == 1) return GetLineString(geos);
                        return getMultiLineString(geos);

                    case ShapeType.Polygon:
                    case ShapeType.PolygonZ:
                        // A single ring gives a Polygon; several rings go to GetMultiPolygon,
                        // which groups holes by winding.
                        if (geos.Count == 1) return GetPolygon(geos);
                        return GetMultiPolygon(geos);

                    // Any shape type without a case above, M variants other than PointM among
                    // them, throws here.
                    default: throw new ArgumentOutOfRangeException(nameof(geoType), geoType, null);
                }
            }
            catch (Exception e) {
                Debug.LogError(e);
                throw;
            }
        }


        private static Point GetPoint(List<List<IPosition>> geos) {
            // Only the first position of the first part is kept.
            return new Point(geos.First().First());
        }

        private static MultiPoint GetMultiPoint(List<List<IPosition>> geos) {
            var points = new List<Point>();
            foreach (var geo in geos) {
                var point = new Point(geo.First());
                points.Add(point);
            }

            return new MultiPoint(points);
        }

        private static LineString GetLineString(List<List<IPosition>> geos) {
            return new LineString(geos.First());
        }

        private static MultiLineString getMultiLineString(List<List<IPosition>> geos) {
            var lines = new List<LineString>();
            foreach (var geo in geos) {
                var line = new LineString(geo);
                lines.Add(line);
            }

            return new MultiLineString(lines);
        }

        private static Polygon GetPolygon(List<List<IPosition>> geos) {
            var coordinates = geos.First();

            // GeoJSON polygon rings must be closed, so the first position is appended when the
            // last differs; this changes the list held in geos.
            if (!FirstPointMatchesLastPoint(coordinates.First(), coordinates.Last()))
                coordinates.Add(coordinates.First());

            return new Polygon(new List<LineString> { new LineString(coordinates) });
        }

        /// <summary>
        /// Each clockwise part starts a new polygon; counter-clockwise parts are added to the
        /// current polygon as inner rings.
        /// </summary>
        private static MultiPolygon GetMultiPolygon(List<List<IPosition>> geos) {
            var polygons = new List<Polygon>();
            var rings = new List<LineString>();
            foreach (var geo in geos) {
                if (!FirstPointMatchesLastPoint(geo.First(), geo.Last()))
                    geo.Add(geo.First());
                // The Count check stops the first ring from emitting an empty polygon. Parts A
                // (clockwise), B (counter-clockwise) and C (clockwise) give polygons [A, B] and
                // [C].
                if (IsClockwise(geo) && rings.Count > 0) {
                    polygons.Add(new Polygon(rings));
                    rings = new List<LineString>();
                }
                rings.Add(new LineString(geo));
            }
            if (rings.Count > 0)
                polygons.Add(new Polygon(rings));
            return new MultiPolygon(polygons);
        }

        private static bool IsClockwise(List<IPosition> ring) {
            double sum = 0;
            // Sums (x2 − x1)(y2 + y1) with longitude as x and latitude as y; a positive sum means
            // clockwise. The ring (0,0),(0,1),(1,1),(1,0),(0,0) sums to 2. The closing edge counts
            // only if the ring is already closed.
            for (var k = 0; k < ring.Count - 1; k++)
                sum += (ring[k + 1].Longitude - ring[k].Longitude) * (ring[k + 1].Latitude + ring[k].Latitude);
            return sum > 0;
        }

        private static bool FirstPointMatchesLastPoint(IPosition first, IPosition last) {
            return first.Equals(last);
        }
    }
}
