/*
 * Surface held as X, Y and Z arrays, with extra named attribute arrays and comment lines, and
 * exposed as a GeoJSON point through IPointObject. X and Y are read-only while Z can be replaced.
 * Attributes are added, removed and read by name, and comments are appended or cleared as a whole.
 */
using Dorvorio.Shared.Models.GeoJson.Models;

namespace Dorvorio.Shared.Models.Surfaces
{
    public interface ISurfaceXyz : IPointObject
    {
        string Id { get; }
        string Name { get; set; }
        string Description { get; set; }
        double[] X { get; }
        double[] Y { get; }
        double[] Z { get; set; }
        bool HasNegativeZ { get; }
        Domain Domain { get; set; }
        string ZUnits { get; set; }
        string GeodeticDatum { get; }
        int UtmZone { get; }

        string[] AttributeNames { get; }
        void AddAttribute(string attributeName, double[] attributeValues);
        bool RemoveAttribute(string attributeName);
        double[] GetAttribute(string attributeName);
        string[] Comments { get; }


        void AddComment(string comment);
        void ClearComments();
    }
}
