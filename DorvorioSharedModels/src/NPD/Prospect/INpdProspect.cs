using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    /// <summary>
    /// Represents the Directorate's assessment of a prospect that was presented in the annual resource report on 28 March 2012. The object is updated every autumn with reports that have been received up to mid-September.
    /// The fact sheets have been divided into the different structures, where each fact sheet covers more than one prospect. Within each structure, the fact sheets are presented in chronological order according to the prospect's year of assessment. 
    /// In the event that different assessments of the same prospect are not coincident with the oil and gas companies’ reports, correction shall be made in line with the processes for quality assurance and revision of the Directorate's assessments. 
    /// Each fact sheet contains the following fields:
    /// ObjectID: identification number for each item in the database.
    /// Name: interpretation team's official name for the prospect.
    /// Block: designated production licence as shown on the fact-sheet page for fields and discoveries.
    /// Case: oil/gas.
    /// ReportedByCompany: the company that reported the prospect to the Directorate. Official as well as former licensees.
    /// ReferenceDocument: stated where the prospect has been previously described in other Directorate documents (discontinued).
    /// AssessmentYear: the year when the prospect was evaluated by the Directorate (the year of the Directorate's last up-date).
    /// CaseNumber: in cases where several cases or continued descriptions are made for the same prospect, this will be indicated within the individual cases representing the totality.
    /// StructuralElement: the structural element of the prospect, e.g. a Huftvest in Vestland Arch.
    /// TypeOfTrap: describes how the accumulation is sealed off (stratigraphic, structural or mixed).
    /// WaterDepth: water depth as meters below mean sea level.
    /// Seismic database: whether the study was based on 2D or 3D data.
    /// Oil/CondINPLACE 100%[MSm3]: volume of oil a in place (in solution) for all licensees in the prospect.
    /// Oil+Cond LOW 100%[MSm3]: recoverable volume of oil + condensate for all licensees in the prospect at a 90 per cent probability level.
    /// Oil+Cond EST 100%[MSm3]: recoverable volume of oil + condensate for all licensees in the prospect at a 50 per cent probability level.
    /// Oil+Cond HIGH 100%[MSm3]: recoverable volume of oil + dir-cond for all licensees in the prospect at a 10 per cent probability level.
    /// Oil+CondMEAN 100%[MSm3]: average recoverable oil volume for the prospect.
    /// CondLOW 100%[MSm3]: condensate content in plumes for all licensees in the prospect at a 90 per cent probability level.
    /// CondEST 100%[MSm3]: condensate content in plumes for all licensees in the prospect at a 50 per cent probability level.
    /// CondHigh%[MSm3]: condensate content in plumes for all licensees in the prospect at a 10 per cent probability level.
    /// CondMean100%[MSm3]: average recoverable volume of condensate for all licensees in the prospect.
    /// GasIN PLACE 100%[BSm3]: total volume of gas in place (free and in solution) for all licensees in the prospect.
    /// Gas LOW 100%[BSm3]: recoverable volume of free gas for all licensees in the prospect at a 90 per cent probability level.
    /// Gas EST 100%[BSm3]: recoverable volume of gas for all licensees in the prospect at a 50 per cent probability level.
    /// Gas HIGH 100%[BSm3]: recoverable volume of gas for all licensees in the prospect at a 10 per cent probability level.
    /// Gas MEAN 100%[BSm3]: average recoverable volume of gas.
    /// Temperature TopRes[DegC]: temperature at top reservoir.
    /// Pressure TopRes[MPa]:total.
    /// Comments: data in exceptional cases.
    /// </summary>
    public interface INpdProspect: IPolygonObject, IContentModel
    {
        /// <summary>
        /// Read-only here; a loader supplies the value when the prospect is built.
        /// </summary>
        int ObjectId { get; }
        string Name { get; }
        string Block { get; set; }
        /// <summary>
        /// Tells whether the record is a discovery, a prospect or a lead.
        /// </summary>
        ProspectType ProspectType { get; }
        /// <summary>
        /// Oil, gas or both. Check NotSet before relying on the value.
        /// </summary>
        HydrocarbonCase Case { get; }
        string ReportedByCompany { get; set; }
        string ReferenceDocument { get; set; }
        int AssessmentYear { get; set; }
        int CaseNumber { get; set; }
        string StructuralElement { get; set; }
        string TypeOfTrap { get; set; }
        /// <summary>
        /// A depth below mean sea level in meters, per the field list above.
        /// </summary>
        double WaterDepthMeterMsl { get; set; }
        /// <summary>
        /// Only 2D or 3D can be recorded; there is no unset member, so a default reads as
        /// TwoDimensional.
        /// </summary>
        SeismicDatabase SeismicDatabase { get; set; }

        /// <summary>
        /// In-place volumes are kept apart from the recoverable volumes below; the low, estimate
        /// and high levels apply to the recoverable figures.
        /// </summary>
        Resources InPlaceResources { get; set; }
        Resources RecoverableResources { get; set; }
        ReservoirInfo Reservoir { get; set; }
        Probability Probability { get; set; }
        ProspectParameters Parameters { get; set; }
        /// <summary>
        /// Temperature at top reservoir, in degrees Celsius.
        /// </summary>
        double TemperatureTopRes { get; set; }
        /// <summary>
        /// Pressure at top reservoir, in MPa.
        /// </summary>
        double PressureTopRes { get; set; }
        string CutoffCriteria1 { get; set; }
        string CutoffCriteria2 { get; set; }
        string CutoffCriteria3 { get; set; }
        /// <summary>
        /// Read-only; text is added through AppendComment, so callers cannot replace earlier
        /// comments.
        /// </summary>
        string Comments { get; }
        void AppendComment(string comment);

        string Source { get; set; }
        string Evaluation { get; set; }
        string Result { get; set; }
        string MainRisk { get; set; }
        string Play { get; set; }
        string BelongsToLicence { get; set; }
    }
}
