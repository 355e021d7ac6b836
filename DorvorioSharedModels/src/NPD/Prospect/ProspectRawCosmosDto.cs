/*
 * Flat deserialization target for a raw prospect document, consumed by
 * NpdProspectIoJsonNet.LoadFromRawDataCosmos. Enum-like fields arrive as text or numeric codes and
 * are converted there. The nested resource, reservoir, probability and parameter objects and the
 * polygon are handed on unchanged.
 */
using System;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class ProspectRawCosmosDto
    {
        public String Name { get; set; }
        public Int32 ObjectId { get; set; }
        public String Block { get; set; }
        /// <summary>
        /// Parsed with Enum.TryParse as a member name or numeric text; an unmatched value leaves
        /// the enum at its zero value.
        /// </summary>
        public String ProspectType { get; set; }
        public String Case { get; set; }
        public String ReportedByCompany { get; set; }
        public String ReferenceDocument { get; set; }
        public Int32 AssessmentYear { get; set; }
        public Int32 CaseNumber { get; set; }
        public String StructuralElement { get; set; }
        public Double WaterDepthMeterMsl { get; set; }
        /// <summary>
        /// A numeric code mapped by ParseSeismicDb: 1 means three-dimensional and anything else
        /// means two-dimensional.
        /// </summary>
        public Int32 SeismicDatabase { get; set; }
        public String TypeOfTrap { get; set; }
        public Resources InPlaceResources { get; set; }
        public Resources RecoverableResources { get; set; }
        public ReservoirInfo Reservoir { get; set; }
        public Probability Probability { get; set; }
        public ProspectParameters Parameters { get; set; }
        public Double TemperatureTopRes { get; set; }
        public Double PressureTopRes { get; set; }
        public String CutoffCriteria1 { get; set; }
        public String CutoffCriteria2 { get; set; }
        public String CutoffCriteria3 { get; set; }
        public String Comments { get; set; }
        public String Source { get; set; }
        public String Evaluation { get; set; }
        public String Result { get; set; }
        public String MainRisk { get; set; }
        public String Play { get; set; }
        public String BelongsToLicence { get; set; }
        public String DataSource { get; set; }
        public String CountryCode { get; set; }
        /// <summary>
        /// Must hold Guid text, because the loader calls Guid.Parse on it, which throws on null or
        /// malformed values.
        /// </summary>
        public String ReferenceContentId { get; set; }
        public Polygon Geometry { get; set; }
    }
}
