/*
 * Defines a licence contract (name, numeric id, country, licence type) and a multipolygon-backed
 * implementation of it. Both constructors pass the geometry to the MultiPolygonObject base, one as
 * a GeoJSON MultiPolygon and one as nested coordinate arrays, then set the same four licence
 * fields.
 */
using System.Collections.Generic;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.GeoJson.Models;

namespace Dorvorio.Shared.Models.Generic.LicensedAssets
{
    public interface ILicence
    {
        #region Properties

        string Name { get; set; }
        int ObjectId { get; set; }
        /// <summary>
        /// The interface declares no setter, so implementers only have to expose the country for
        /// reading.
        /// </summary>
        Country CountryCode { get; }
        LicenceType LicenceType { get; set; }

        #endregion
    }

    public class GenericLicence : MultiPolygonObject, ILicence
    {
        #region Properties

        public string Name { get; set; }
        public int ObjectId { get; set; }
        /// <summary>
        /// Getter-only auto-property: it can be assigned only in a constructor, so a licence's
        /// country is fixed once it is created.
        /// </summary>
        public Country CountryCode { get; }
        public LicenceType LicenceType { get; set; }

        #endregion

        #region Constructors

        public GenericLicence(
            string name,
            int id,
            Country countryCode,
            LicenceType licenceType,
            MultiPolygon geometry)
            : base(geometry)
        {
            Name = name;
            ObjectId = id;
            CountryCode = countryCode;
            LicenceType = licenceType;
        }

        /// <summary>
        /// Overload for raw coordinates: the points list goes straight to the base constructor in
        /// place of a MultiPolygon.
        /// </summary>
        public GenericLicence(
            string name,
            int id,
            Country countryCode,
            LicenceType licenceType,
            IList<double[][]> points)
            : base(points)
        {
            Name = name;
            ObjectId = id;
            CountryCode = countryCode;
            LicenceType = licenceType;
        }

        #endregion
    }

    /// <summary>
    /// Kinds of licence area; Other covers anything not listed.
    /// </summary>
    public enum LicenceType
    {
        Production,
        CO2,
        BusinessArrangementArea,
        Application,
        Offered,
        Other
    }
}
