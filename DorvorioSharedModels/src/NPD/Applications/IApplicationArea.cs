/*
 * Application area that gets multipolygon geometry and a content type and id from its two base
 * interfaces. Name is read-only, while the id, applicant, year, stratigraphic, number and comment
 * fields can be set.
 */
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.NPD.Applications
{
    public interface IApplicationArea: IMultiPolygonObject, IContentModel
    {
        #region Properties

        int ObjectId { get; set; }
        string Name { get; }
        string OperatorApplicantName { get; set; }
        string[] PartnerApplicantNames { get; set; }
        int ApplicationYear { get; set; }
        string Stratigraphic { get; set; }
        int ApplicationNo { get; set; }
        string Comments { get; set; }


        #endregion

    }
}
