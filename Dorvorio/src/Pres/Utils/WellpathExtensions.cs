/*
 * Finds points along a well path given as UTM points whose z is compared with depths. It can
 * interpolate a point at one depth, cut out the stretch between two depths, or map a screen
 * position to a point on the path. GetPathAtDepth builds on GetPointAtDepth plus the points lying
 * between, and GetClosestPoint takes a neighbouring pair from GetTwoClosestPoints and interpolates
 * between them. The screen methods project points through GeoConversions.UtmToWorldPosition and
 * the camera from CameraManager.Instance. The Wellpath overloads copy wellpath.Points to an array
 * and delegate.
 */
using System;
using System.Linq;
using Dorvorio.Models.NPD.Welltops;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public static class WellpathExtensions
    {
        public static Vector3 GetPointAtDepth(this Wellpath wellpath, float depth) =>
            GetPointAtDepth(wellpath.Points.ToArray(), depth);

        /// <summary>
        /// Stops at the first point whose z is at or below depth, which suits points whose z falls
        /// along the array. The previous point failed that test, so prev.z is above depth, hDif is
        /// negative and never zero. Example: prev z -100, cur z -200 and depth -150 give a
        /// proportion of 0.5, the midpoint. A match at index 0 returns that first point. No match
        /// returns the last point, or a zero vector for an empty array.
        /// </summary>
        public static Vector3 GetPointAtDepth(Vector3[] utmPoints, float depth)
        {
            for (var j = 0; j < utmPoints.Length; j++)
            {
                var cur = utmPoints[j];
                if (cur.z <= depth)
                {
                    if (j < 1)
                        return utmPoints.FirstOrDefault();

                    var prev = utmPoints[j - 1];
                    var b = cur;
                    var a = b - prev;
                    var hDif = b.z - prev.z;
                    var hProportion = (depth - prev.z) / hDif;

                    return prev + a * hProportion;
                }
            }

            return utmPoints.LastOrDefault();
        }

        public static Vector3[] GetPathAtDepth(this Wellpath wellpath, float from, float to) =>
            GetPathAtDepth(wellpath.Points.ToArray(), from, to);

        /// <summary>
        /// from must be the higher z. The middle points are those with z strictly between to and
        /// from, in array order, with the interpolated points at from and to on either side. With
        /// from -100 and to -300, a point at -200 is kept. If from is below to, only the two end
        /// points remain.
        /// </summary>
        public static Vector3[] GetPathAtDepth(Vector3[] utmPoints, float from, float to)
        {
            var list = new System.Collections.Generic.List<Vector3> {GetPointAtDepth(utmPoints, from)};
            foreach (var point in GetPointsBetween(utmPoints, from, to))
                list.Add(point);
            list.Add(GetPointAtDepth(utmPoints, to));
            return list.ToArray();
        }

        private static Vector3[] GetPointsBetween(this Wellpath wellpath, float from, float to) =>
            GetPointsBetween(wellpath.Points.ToArray(), from, to);

        private static Vector3[] GetPointsBetween(Vector3[] utmPoints, float from, float to)
        {
            var points = utmPoints.Where(p => p.z < from && p.z > to).ToArray();
            var list = new System.Collections.Generic.List<Vector3>();
            foreach (var point in points)
                list.Add(point);
            return list.ToArray();
        }

        public static Vector3 GetClosestPoint(this Wellpath wellpath, Vector2 screenPos) =>
            GetClosestPoint(wellpath.Points.ToArray(), screenPos);


        public static Vector3 GetClosestPoint(Vector3[] utmPoints, Vector2 screenPos)
        {
            var cam = CameraManager.Instance.Camera;

            // points[0] is the screen-closest point when GetTwoClosestPoints returned early, and
            // otherwise the lower-z point of the pair.
            var points = GetTwoClosestPoints(utmPoints, screenPos);

            // 1. Get closest 3D position
            var closestPoint3D = points[0];
            var nextPoint3D = points[1];
            // Identical points leave no segment to interpolate along.
            if (closestPoint3D == nextPoint3D)
                return closestPoint3D;

            // Convert to screen position
            var closestPointScreen = (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(closestPoint3D));
            var nextPointScreen = (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(nextPoint3D));

            // Edge case where the last point is closest, but one should be interpolated below it
            if (closestPoint3D == utmPoints.Last() && screenPos.y <= closestPointScreen.y)
                return closestPoint3D;

            // Edge case where the first point is closest, but one should be interpolated above it
            if (nextPoint3D == utmPoints.First() && screenPos.y >= nextPointScreen.y)
                return nextPoint3D;

            // Projects the touch onto the screen line through both points, then applies the
            // clamped fraction of its distance from the first point to the 3D segment. Example:
            // (0,0) and (0,100) on screen with a touch at (30,40) give 0.4, so the result lies 40%
            // of the way toward nextPoint3D.
            var screenDistance = closestPointScreen - nextPointScreen;
            var touchPointOnDistance = Vector3.Project(
                                              screenPos - nextPointScreen,
                                              screenDistance
                                          ).ToVector2xy() + nextPointScreen;
            var closestTwoDistance = Vector2.Distance(closestPointScreen, nextPointScreen);
            var touchDistance =
                Mathf.Clamp(Vector2.Distance(closestPointScreen, touchPointOnDistance) / closestTwoDistance, 0, 1);

            var dist = nextPoint3D - closestPoint3D;

            return closestPoint3D + dist * touchDistance;
        }

        public static Vector3[] GetTwoClosestPoints(this Wellpath wellpath, Vector2 screenPos) =>
            GetTwoClosestPoints(wellpath.Points.ToArray(), screenPos);

        /// <summary>
        /// The closest point on screen wins, with ties keeping the earlier point, and its index is
        /// that of the first equal entry.
        /// </summary>
        public static Vector3[] GetTwoClosestPoints(Vector3[] utmPoints, Vector2 screenPos)
        {
            if (utmPoints.Length < 2)
                throw new NotSupportedException(
                    $"GetTwoClosestPoints needs at least 2 points in utmPoints[]. Current points: {utmPoints.Length}");

            var cam = CameraManager.Instance.Camera;
            var closestPoint3D = utmPoints.Aggregate((p1, p2) =>
            {
                var p1Screen = (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(p1));
                var p2Screen = (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(p2));

                return Vector2.Distance(screenPos, p1Screen) <= Vector2.Distance(screenPos, p2Screen) ? p1 : p2;
            });

            var indexOfClosestPoint = 0;
            for (var j = 0; j < utmPoints.Length; j++)
            {
                var point = utmPoints[j];
                if (closestPoint3D == point)
                {
                    indexOfClosestPoint = j;
                    break;
                }
            }

            var closestPointScreen = (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(closestPoint3D));
            // Screen y grows upward. A closest point drawn above the touch is paired with the next
            // array point, and one drawn below with the previous point; these pairs are returned
            // unsorted.
            if (closestPointScreen.y > screenPos.y)
            {
                if (indexOfClosestPoint < utmPoints.Length - 1)
                    return new[]
                    {
                        closestPoint3D,
                        utmPoints[indexOfClosestPoint + 1]
                    };
            }
            else if (closestPointScreen.y < screenPos.y)
            {
                if (indexOfClosestPoint > 0)
                    return new[]
                    {
                        closestPoint3D,
                        utmPoints[indexOfClosestPoint - 1]
                    };
            }

            // Reached when the screen y values are equal or the preferred neighbour lies past an
            // array end; at an end both candidates are the same point. The nearer one on screen
            // wins, ties go to the previous point, and only this pair is sorted by ascending z.
            var prevClosestPoint3D = indexOfClosestPoint > 0
                ? utmPoints[indexOfClosestPoint - 1]
                : utmPoints[indexOfClosestPoint + 1];
            var nextClosestPoint3D = indexOfClosestPoint < utmPoints.Length - 1
                ? utmPoints[indexOfClosestPoint + 1]
                : utmPoints[indexOfClosestPoint - 1];

            var prevClosestPointScreen =
                (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(prevClosestPoint3D));
            var nextClosestPointScreen =
                (Vector2) cam.WorldToScreenPoint(GeoConversions.UtmToWorldPosition(nextClosestPoint3D));

            var otherClosestPoint3D = Vector2.Distance(screenPos, prevClosestPointScreen) >
                                      Vector2.Distance(screenPos, nextClosestPointScreen)
                ? nextClosestPoint3D
                : prevClosestPoint3D;

            var points = new[]
            {
                closestPoint3D,
                otherClosestPoint3D
            };

            return points.OrderBy(pt => pt.z).ToArray();
        }

        /// <summary>
        /// Midpoint of the two depths: Top 1000 and Base 1200 give 1100.
        /// </summary>
        public static double GetMidDepth(this Welltop welltop) => welltop.Top + (welltop.Base - welltop.Top) / 2d;

        public static double GetMidDepth(this Wellpath wellpath) =>
            wellpath.DepthTop + (wellpath.DepthBottom - wellpath.DepthTop) / 2f;
    }
}
