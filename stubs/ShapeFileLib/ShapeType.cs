// Stand-in for EGIS ShapeFileLib: the shapefile shape types, numbered as in the .shp header.
namespace EGIS.ShapeFileLib
{
    public enum ShapeType
    {
        NullShape = 0,
        /// <summary>Second name of NullShape used by the project.</summary>
        NullType = NullShape,
        Point = 1,
        PolyLine = 3,
        Polygon = 5,
        MultiPoint = 8,
        /// <summary>Second spelling of MultiPoint used by the project.</summary>
        Multipoint = MultiPoint,
        PointZ = 11,
        PolyLineZ = 13,
        PolygonZ = 15,
        MultiPointZ = 18,
        PointM = 21,
        PolyLineM = 23,
        PolygonM = 25,
        MultiPointM = 28,
        MultiPatch = 31
    }
}
