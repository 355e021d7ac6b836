/*
 * Simplifies GeoJSON lines and polygons with the Douglas-Peucker algorithm. Polygon and line entry
 * points reject empty coordinates and reduce each line or ring through DouglasPeuckerReduction.
 * Polygon rings are then closed again before the polygon is built. The public list overload fixes
 * the anchor indices, and the private recursive overload adds further indices to one shared list,
 * which is sorted at the end. PerpendicularDistance gives each point's distance from the current
 * chord, reading Latitude as x and Longitude as y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using OpenCVForUnity.CoreModule;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public static class PointReduction
    {
        public static MultiPolygon PointReducedMultiPolygon(MultiPolygon originalPolygon, double tolerance)
        {
            // Both branches reduce every polygon with PointReducedPolygon; the single-polygon
            // branch only takes a shorter path to the same kind of result.
            if (originalPolygon.Coordinates.Count < 1) throw new ArgumentOutOfRangeException("", "Coordinates can not be empty.");
            if (originalPolygon.Coordinates.Count == 1)
            {
                var firstPolygon = PointReducedPolygon(originalPolygon.Coordinates.First(), tolerance);
                return new MultiPolygon(new List<Polygon> { firstPolygon });
            }

            var allPolygons = new List<Polygon>();
            foreach (var item in originalPolygon.Coordinates)
            {
                var reducedPolygon = PointReducedPolygon(item, tolerance);
                allPolygons.Add(reducedPolygon);
            }
            return new MultiPolygon(allPolygons);
        }

        public static IGeometryObject PointReduced(IGeometryObject geo, double tolerance)
        {
	        // Recurses into multi-geometries so that each contained line or polygon is reduced
	        // with the same tolerance. Point, collection and feature types, and any unlisted type,
	        // come back as the same object.
	        switch (geo.Type)
	        {
		        case GeoJSONObjectType.LineString:
			        return PointReducedLineString((LineString)geo, tolerance);
		        case GeoJSONObjectType.MultiLineString:
			        return new MultiLineString(((MultiLineString)geo).Coordinates.Select(c => (LineString)PointReduced(c, tolerance)));
		        case GeoJSONObjectType.Polygon:
			        return PointReducedPolygon((Polygon)geo, tolerance);
		        case GeoJSONObjectType.MultiPolygon:
			        return new MultiPolygon(((MultiPolygon)geo).Coordinates.Select(c => (Polygon)PointReduced(c, tolerance)));
		        case GeoJSONObjectType.Point:
		        case GeoJSONObjectType.MultiPoint:
		        case GeoJSONObjectType.GeometryCollection:
		        case GeoJSONObjectType.Feature:
		        case GeoJSONObjectType.FeatureCollection:
			        return geo;
	        }

	        return geo;
        }

        public static Polygon PointReducedPolygonOpenCv(Polygon originalPolygon, double tolerance)
        {
            if (originalPolygon.Coordinates.Count < 1) throw new ArgumentOutOfRangeException("", "Coordinates can not be empty.");
            var allLines = new List<LineString>();

            foreach (var originalLinestring in originalPolygon.Coordinates)
            {
                var matOfPoint = originalLinestring.Coordinates.Select(coord => new OpenCVForUnity.CoreModule.Point(coord.Longitude, coord.Latitude)).ToList();
                var positions = matOfPoint.Select(point => new Position(point.x, point.y)).ToList();
                var lsReduced = new LineString(positions);
                allLines.Add(lsReduced);
            }
            
            return new Polygon(allLines);
        }
        public static Polygon PointReducedPolygon(Polygon originalPolygon, double tolerance)
        {
            if (originalPolygon.Coordinates.Count < 1) throw new ArgumentOutOfRangeException("", "Coordinates can not be empty.");
            if (originalPolygon.Coordinates.Count == 1)
            {
                // After reduction the ring is closed again by CloseContour, since a GeoJSON
                // polygon ring must end on its first position.
                var singlelLineString = new LineString(CloseContour(PointReducedLineString(originalPolygon.Coordinates.First(), tolerance)));
                var linestringList = new List<LineString> { singlelLineString };
                Polygon polygon;
                // Any exception from building the Polygon is logged and replaced by a polygon with
                // no rings, so callers get an empty polygon instead of an exception.
                try
                {
                    polygon = new Polygon(linestringList);
                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                    polygon = new Polygon(new List<LineString>());
                }

                return polygon;
            }

            var allLines = new List<LineString>();
            foreach (var originalLinestring in originalPolygon.Coordinates)
            {
                var reducedLineString = new LineString(CloseContour(PointReducedLineString(originalLinestring, tolerance)));
                allLines.Add(reducedLineString);
            }

            Polygon polygon2;
            try
            {
                polygon2 = new Polygon(allLines);
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                polygon2 = new Polygon(new List<LineString>());
            }

            return polygon2;
        }

        /// <summary>
        /// Copies the positions and appends the first one when the last differs. For example, start
        /// (0,0) with end (1,1) gains a final (0,0). Equality uses the position type's Equals.
        /// </summary>
        private static List<IPosition> CloseContour(LineString points)
        {
	        var result = points.Coordinates.ToList();
	        var start = points.Coordinates.First();
	        var end = points.Coordinates.Last();


	        //skip if same start and endpoint
	        if (start.Equals(end)) return result;

	        result.Add(start);
	        return result;
        }

        public static LineString PointReducedLineString(LineString originalLines, double tolerance)
        {
            if (originalLines.Coordinates.Count < 1) throw new ArgumentOutOfRangeException("", "Coordinates can not be empty.");
            // Reduction keeps the first and last input positions, so an open line stays open and a
            // closed one stays closed.
            return new LineString(DouglasPeuckerReduction(originalLines.Coordinates.ToList(), tolerance));
        }

        /// <summary>
        /// The same reduction for map points, x read as latitude and y as longitude.
        /// </summary>
        public static Vector2[] DouglasPeuckerReduction(this Vector2[] points, double tolerance) =>
            DouglasPeuckerReduction(points.Select(p => (IPosition) new Position(p.x, p.y)).ToList(), tolerance)
                .Select(p => new Vector2((float) p.Latitude, (float) p.Longitude)).ToArray();

        public static List<IPosition> DouglasPeuckerReduction(List<IPosition> points, double tolerance)
        {
            // Null, or a list with fewer than 35 positions, is returned as the same list, so short
            // rings keep every point.
            if (points == null || points.Count < 35) return points;
            var firstPoint = 0;
            var lastPoint = points.Count - 1;
            var pointIndexsToKeep = new List<int>();
            pointIndexsToKeep.Add(firstPoint);
            pointIndexsToKeep.Add(lastPoint);
            // In a closed ring the last position repeats the first. That chord would have zero
            // length, and every distance from it would come out NaN, so nothing would be kept.
            // lastPoint therefore steps back to the last position that differs from the first.
            // With 40 positions ending on a repeat, indices 0, 39 and 38 are kept, and the first
            // chord runs from 0 to 38.
            while (points[firstPoint].Equals(points[lastPoint]))
            {
                lastPoint--;
            }
            if (lastPoint != points.Count - 1) pointIndexsToKeep.Add(lastPoint);
            DouglasPeuckerReduction(points, firstPoint, lastPoint, tolerance, ref pointIndexsToKeep);
            var returnPoints = new List<IPosition>();
            // Indices are added depth-first, not in path order; sorting restores the order of the
            // kept positions.
            pointIndexsToKeep.Sort();
            foreach (var index in pointIndexsToKeep)
            {
                returnPoints.Add(points[index]);
            }
            return returnPoints;
        }

        private static void DouglasPeuckerReduction(List<IPosition> points, int firstPoint, int lastPoint, double tolerance, ref List<int> pointIndexsToKeep)
        {
            // Searches the span for the point farthest from the chord. Index firstPoint gives
            // distance 0 and lastPoint is outside the loop, so any index found lies strictly
            // inside the span.
            var maxDistance = 0.0;
            var indexFarthest = 0;

            for (int index = firstPoint; index < lastPoint; index++)
            {
                var distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }
            
            // indexFarthest stays 0 when no point lies off the chord. The check stops recursion
            // then, even for a negative tolerance that 0 would exceed.
            if (maxDistance > tolerance && indexFarthest != 0)
            {
                //Add the largest point that exceeds the tolerance
                pointIndexsToKeep.Add(indexFarthest);
                DouglasPeuckerReduction(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        public static double PerpendicularDistance(IPosition point1, IPosition point2, IPosition point)
        {
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = √((x1-x2)²+(y1-y2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base

            var area = Math.Abs(.5 * (point1.Latitude * point2.Longitude + point2.Latitude *
              point.Longitude + point.Latitude * point1.Longitude - point2.Latitude *
              point1.Longitude - point.Latitude * point2.Longitude - point1.Latitude * point.Longitude));
            var bottom = Math.Sqrt(Math.Pow(point1.Latitude - point2.Latitude, 2) + Math.Pow(
                        point1.Longitude - point2.Longitude, 2));
            // Height is twice the area over the base: for (0,0), (4,0) and (2,3) the area is 6,
            // the base 4 and the height 3.
            var height = area / bottom * 2;

            return height;
        }
    }
}
