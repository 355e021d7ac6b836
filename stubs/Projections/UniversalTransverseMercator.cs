// Stand-in for CoordinateSharp: a WGS84 UTM position (latitude band letter, zone, easting,
// northing) converted to and from latitude/longitude with ProjNET.
using System;
using System.Collections.Concurrent;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace CoordinateSharp
{
    public class UniversalTransverseMercator
    {
        private const string Bands = "CDEFGHJKLMNPQRSTUVWX";

        private static readonly ConcurrentDictionary<(int, bool, bool), MathTransform> Transforms =
            new ConcurrentDictionary<(int, bool, bool), MathTransform>();

        public UniversalTransverseMercator(string latz, int longz, double easting, double northing)
        {
            // The band letter and zone are taken as given, while CoordinateSharp's constructor
            // rejects an invalid band letter or a zone outside 1 to 60.
            LatZone = latz;
            LongZone = longz;
            Easting = easting;
            Northing = northing;
        }

        /// <summary>Latitude band letter; N and after are the northern hemisphere.</summary>
        public string LatZone { get; }
        public int LongZone { get; }
        public double Easting { get; }
        public double Northing { get; }

        public static Coordinate ConvertUTMtoLatLong(UniversalTransverseMercator utm)
        {
            var north = string.CompareOrdinal(utm.LatZone.ToUpperInvariant(), "N") >= 0;
            var (longitude, latitude) = Transform(utm.LongZone, north, false).Transform(utm.Easting, utm.Northing);
            return new Coordinate(latitude, longitude);
        }

        internal static UniversalTransverseMercator FromLatLong(double latitude, double longitude)
        {
            var zone = (int)Math.Floor((longitude + 180) / 6) % 60 + 1;
            if (latitude >= 56 && latitude < 64 && longitude >= 3 && longitude < 12)
            {
                zone = 32;
            }
            else if (latitude >= 72 && latitude < 84 && longitude >= 0 && longitude < 42)
            {
                zone = longitude < 9 ? 31 : longitude < 21 ? 33 : longitude < 33 ? 35 : 37;
            }

            var band = Bands[Math.Clamp((int)Math.Floor((latitude + 80) / 8), 0, Bands.Length - 1)];
            var (easting, northing) = Transform(zone, latitude >= 0, true).Transform(longitude, latitude);
            return new UniversalTransverseMercator(band.ToString(), zone, easting, northing);
        }

        private static MathTransform Transform(int zone, bool north, bool toUtm)
        {
            return Transforms.GetOrAdd((zone, north, toUtm), key =>
            {
                CoordinateSystem geographic = GeographicCoordinateSystem.WGS84;
                CoordinateSystem utm = ProjectedCoordinateSystem.WGS84_UTM(key.Item1, key.Item2);
                return new CoordinateTransformationFactory()
                    .CreateFromCoordinateSystems(toUtm ? geographic : utm, toUtm ? utm : geographic).MathTransform;
            });
        }
    }
}
