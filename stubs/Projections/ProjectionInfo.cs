// Stand-in for DotSpatial.Projections: a coordinate system known by EPSG code, built with ProjNET
// (WGS84 4326, ED50 4230 with its datum shift, WGS84 UTM 326xx/327xx, ED50 UTM 23028-23038).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        private const string Wgs84 =
            "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563],TOWGS84[0,0,0,0,0,0,0]]," +
            "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433],AUTHORITY[\"EPSG\",\"4326\"]]";

        /// <summary>ED50 with the EPSG 1133 shift to WGS84 (dx -87, dy -98, dz -121 m).</summary>
        private const string Ed50 =
            "GEOGCS[\"ED50\",DATUM[\"European_Datum_1950\",SPHEROID[\"International 1924\",6378388,297],TOWGS84[-87,-98,-121,0,0,0,0]]," +
            "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433],AUTHORITY[\"EPSG\",\"4230\"]]";

        private static readonly ConcurrentDictionary<int, ProjectionInfo> Known = new ConcurrentDictionary<int, ProjectionInfo>();

        private ProjectionInfo(int epsgCode, CoordinateSystem coordinateSystem)
        {
            EpsgCode = epsgCode;
            CoordinateSystem = coordinateSystem;
        }

        public int EpsgCode { get; }

        /// <summary>The ProjNET coordinate system this projection stands for.</summary>
        public CoordinateSystem CoordinateSystem { get; }

        public static ProjectionInfo FromEpsgCode(int epsgCode)
        {
            return Known.GetOrAdd(epsgCode, code => new ProjectionInfo(code, new CoordinateSystemFactory().CreateFromWkt(Wkt(code))));
        }

        private static string Wkt(int code)
        {
            if (code == 4326) return Wgs84;
            if (code == 4230) return Ed50;
            if (code > 32600 && code <= 32660) return Utm(code, Wgs84, "WGS 84", code - 32600, true);
            if (code > 32700 && code <= 32760) return Utm(code, Wgs84, "WGS 84", code - 32700, false);
            if (code >= 23028 && code <= 23038) return Utm(code, Ed50, "ED50", code - 23000, true);
            // Only the codes listed above are built and any other code throws here, while
            // DotSpatial's FromEpsgCode knows a far larger table of EPSG codes.
            throw new ArgumentOutOfRangeException(nameof(code), code, "EPSG code not known");
        }

        private static string Utm(int code, string geographic, string datumName, int zone, bool north)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"{0} / UTM zone {1}{2}\",{3},PROJECTION[\"Transverse_Mercator\"]," +
                "PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",{4}],PARAMETER[\"scale_factor\",0.9996]," +
                "PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",{5}],UNIT[\"metre\",1]," +
                "AUTHORITY[\"EPSG\",\"{6}\"]]",
                datumName, zone, north ? "N" : "S", geographic, zone * 6 - 183, north ? 0 : 10000000, code);
        }
    }
}
