// Stand-in for the Mapbox Unity SDK: Mapbox.CheapRulerCs, the cheap-ruler distance approximation
// (flat-earth scale factors at one latitude, from the WGS84 ellipsoid's radii of curvature there).
using System;
using Mapbox.Utils;

namespace Mapbox.CheapRulerCs
{
    public enum CheapRulerUnits
    {
        Kilometers
    }

    public class CheapRuler
    {
        private readonly double _kx;
        private readonly double _ky;

        public CheapRuler(double latitude, CheapRulerUnits outputUnits = CheapRulerUnits.Kilometers)
        {
            const double a = 6378.137d; // WGS84 equatorial radius, km
            const double f = 1d / 298.257223563d;
            const double e2 = f * (2d - f);
            var lat = latitude * Math.PI / 180d;
            var w2 = 1d - e2 * Math.Sin(lat) * Math.Sin(lat);
            var w = Math.Sqrt(w2);
            var meridional = a * (1d - e2) / (w2 * w);
            var primeVertical = a / w;
            // Kilometres per degree of latitude and of longitude.
            _ky = meridional * Math.PI / 180d;
            _kx = primeVertical * Math.Cos(lat) * Math.PI / 180d;
        }

        /// <summary>Distance between two points given as (x = longitude, y = latitude).</summary>
        public double Distance(Vector2d a, Vector2d b)
        {
            var dx = (a.x - b.x) * _kx;
            var dy = (a.y - b.y) * _ky;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
