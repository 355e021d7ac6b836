using Dorvorio.Shared.Models.GeoJson.Models;

namespace Dorvorio.Models.Surfaces
{
    /// <summary>
    /// Tells what kind of values a surface stores.
    /// </summary>
    public enum Domain
    {
        DEPTH,
        TIME,
        ATTIBUTE
    }
    
    /// <summary>
    /// Gridded surface: X and Y give the grid axes, Z holds one value per grid node.
    /// </summary>
    public interface ISurface : IPointObject
    {
        /// <summary>
        /// Guid of surface from neptuneAPI if retrieved from neptuneAPI, else an empty string.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The name of the surface.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// A brief description of the surface.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// The Easting coordinates of maximum number of columns for grid.
        /// </summary>
        double[] X { get; }

        /// <summary>
        /// The Northing coordinates of maximum number of rows for grid.
        /// </summary>
        double[] Y { get; }

        /// <summary>
        /// The Depth/elevation of each Easting and Northing contained within the surface.
        /// </summary>
        double[] Z { get; set; }

        /// <summary>
        /// Tells whether any Z value is negative.
        /// </summary>
        bool HasNegativeZ { get; }

        /// <summary>
        /// The domain that the data values represent (Depth, Time).
        /// </summary>
        Domain Domain { get; set; }
        
        /// <summary>
        /// Unit of measurement used for z-values
        /// </summary>
        string ZUnits { get; set; }

        /// <summary>
        /// GeodeticDatum and UtmZone describe the coordinate system of X and Y.
        /// </summary>
        string GeodeticDatum { get; }

        int UtmZone { get; }

        /// <summary>
        /// All attribute names
        /// </summary>
        string[] AttributeNames { get; }

        /// <summary>
        /// Attribute values are stored per name.
        /// </summary>
        void AddAttribute(string attributeName, double[] attributeValues);

        /// <summary>
        /// Returns false if the attribute does not exist.
        /// </summary>
        bool RemoveAttribute(string attributeName);

        /// <summary>
        /// Returns the values stored under attributeName.
        /// </summary>
        double[] GetAttribute(string attributeName);

        /// <summary>
        /// General comments made for the surface
        /// </summary>
        string[] Comments { get; }

        /// <summary>
        /// Comments accumulate until ClearComments is called.
        /// </summary>
        void AddComment(string comment);

        void ClearComments();
    }
}
