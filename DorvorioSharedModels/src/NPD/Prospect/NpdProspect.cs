/*
 * Holds one prospect record, with its outline polygon passed to the PolygonObject base constructor
 * and its assessment data in public properties. A record is identified either by an integer
 * ObjectId or by a Guid ContentId, and each constructor family sets only one of them, leaving the
 * other at its default of 0 or Guid.Empty. The short constructors supply an empty polygon and
 * fresh Resources, ReservoirInfo, Probability and ProspectParameters objects. The full
 * constructors store whatever objects they are given. Newtonsoft.Json builds instances through the
 * constructor marked JsonConstructor. Comments can change after construction only by appending
 * through AppendComment.
 */
using GeoJSON.Net.Geometry;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dorvorio.Shared.Models.GeoJson.Models;

namespace Dorvorio.Shared.Models.NPD.Prospect {
    public class NpdProspect : PolygonObject, INpdProspect {

        /// <summary>
        /// Fixed for every instance, whichever constructor was used.
        /// </summary>
        public string ContentType => "Prospect";
        /// <summary>
        /// Get-only, so only a constructor sets it: the Guid-based constructors assign it, and the
        /// integer-based ones leave it Guid.Empty.
        /// </summary>
        public Guid ContentId { get; }

        /// <summary>
        /// Assigned only by the integer-based constructors; the Guid-based ones leave it 0, so 0
        /// here means the record is keyed by ContentId instead.
        /// </summary>
        public int ObjectId { get; }
        public string Name { get; }
        public string Block { get; set; }

        /// <summary>
        /// Type of prospect, known as 'Discovery Type' in the Excel Factpage.
        /// </summary>
        public ProspectType ProspectType { get; }

        public HydrocarbonCase Case { get; }
        public string ReportedByCompany { get; set; }
        public string ReferenceDocument { get; set; }

        public int AssessmentYear { get; set; }

        public int CaseNumber { get; set; }

        /// <summary>
        /// Name of the larger structure containing a trapping mechanism.
        /// </summary>
        public string StructuralElement { get; set; }

        /// <summary>
        /// Type of trap, structural or/and stratigraphical.
        /// </summary>
        public string TypeOfTrap { get; set; }

        public double WaterDepthMeterMsl { get; set; }

        public SeismicDatabase SeismicDatabase { get; set; }

        public Resources InPlaceResources { get; set; }

        public Resources RecoverableResources { get; set; }

        public ReservoirInfo Reservoir { get; set; }

        public Probability Probability { get; set; }

        public ProspectParameters Parameters { get; set; }

        public double TemperatureTopRes { get; set; }

        public double PressureTopRes { get; set; }

        public string CutoffCriteria1 { get; set; }
        public string CutoffCriteria2 { get; set; }
        public string CutoffCriteria3 { get; set; }

        /// <summary>
        /// Backing field for Comments, kept separate so AppendComment can concatenate onto it while
        /// the property's setter stays private.
        /// </summary>
        private string _comments;

        public string Comments { get => _comments; private set => _comments = value; }

        public string Source { get; set; }

        public string Evaluation { get; set; }

        public string Result { get; set; }

        public string MainRisk { get; set; }

        public string Play { get; set; }

        public string BelongsToLicence { get; set; }

        /// <summary>
        /// Delegates to the polygon overload with a polygon that has no rings, for callers that
        /// have no geometry yet.
        /// </summary>
        public NpdProspect(string prospectName, int objectId, ProspectType type, HydrocarbonCase hcCase)
            : this(prospectName, objectId, type, hcCase, new Polygon(new List<LineString>())) {
        }

        public NpdProspect(string prospectName, int objectId, ProspectType type,
            HydrocarbonCase hcCase, Polygon polygon) : base(polygon) {
            ObjectId = objectId;
            ContentId = Guid.Empty;
            Name = prospectName;
            ProspectType = type;
            Case = hcCase;

            // Fresh objects here, and Resources creating its four Phase objects, mean nested
            // values can be read or set without null checks after this constructor.
            InPlaceResources = new Resources();
            RecoverableResources = new Resources();
            Reservoir = new ReservoirInfo();
            Probability = new Probability();
            Parameters = new ProspectParameters();
		}

        /// <summary>
        /// Every argument is stored as given, including null sub-objects, and no defaults are
        /// created. ContentId stays Guid.Empty, and Play, Source, Evaluation, Result, MainRisk and
        /// BelongsToLicence stay null until set.
        /// </summary>
        public NpdProspect(Polygon polygonData, string comments, int objectId, string prospectName, string block, ProspectType type, HydrocarbonCase hcCase, string reportedByCompany, string referenceDocument,
            int assessmentYear, int caseNumber, string structuralElement, string typeOfTrap, double waterDepthMeterMsl, SeismicDatabase seismicDatabase, Resources inPlaceResources,
            Resources recoverableResources, ReservoirInfo reservoir, Probability probability, ProspectParameters parameters, double temperatureTopRes, double pressureTopRes, string cutoffCriteria1,
            string cutoffCriteria2, string cutoffCriteria3) : base(polygonData) {

            _comments = comments;
            ObjectId = objectId;
            Name = prospectName;
            Block = block;
            ProspectType = type;
            Case = hcCase;
            ReportedByCompany = reportedByCompany;
            ReferenceDocument = referenceDocument;
            AssessmentYear = assessmentYear;
            CaseNumber = caseNumber;
            StructuralElement = structuralElement;
            TypeOfTrap = typeOfTrap;
            WaterDepthMeterMsl = waterDepthMeterMsl;
            SeismicDatabase = seismicDatabase;
            InPlaceResources = inPlaceResources;
            RecoverableResources = recoverableResources;
            Reservoir = reservoir;
            Probability = probability;
            Parameters = parameters;
            TemperatureTopRes = temperatureTopRes;
            PressureTopRes = pressureTopRes;
            CutoffCriteria1 = cutoffCriteria1;
            CutoffCriteria2 = cutoffCriteria2;
            CutoffCriteria3 = cutoffCriteria3;
		}

        /// <summary>
        /// Guid counterpart of the short constructor: it adds play and delegates with an empty
        /// polygon.
        /// </summary>
        public NpdProspect(string prospectName, Guid contentId, ProspectType prospectType, HydrocarbonCase hcCase, string play)
            : this(prospectName, contentId, prospectType, hcCase, play, new Polygon(new List<LineString>())) {
        }


        /// <summary>
        /// Newtonsoft matches these parameters to JSON properties by name, and the attribute on
        /// hcCase binds it to the "Case" property. Properties with public setters are filled after
        /// construction, so they overwrite the defaults created below.
        /// </summary>
        [JsonConstructor]
        public NpdProspect(string name, Guid contentId, ProspectType prospectType,
            [JsonProperty("Case")] HydrocarbonCase hcCase, string play, Polygon polygon) : base(polygon) {
            ContentId = contentId;
            ObjectId = 0;
            Name = name;
            ProspectType = prospectType;
            Case = hcCase;
            Play = play;

            InPlaceResources = new Resources();
            RecoverableResources = new Resources();
            Reservoir = new ReservoirInfo();
            Probability = new Probability();
            Parameters = new ProspectParameters();
        }

        /// <summary>
        /// Mirrors the integer-keyed full constructor but sets ContentId, so ObjectId stays 0 and
        /// Play is not assigned.
        /// </summary>
        public NpdProspect(Polygon polygonData, string comments, Guid contentId, string name, string block, ProspectType prospectType, HydrocarbonCase hcCase, string reportedByCompany, string referenceDocument,
            int assessmentYear, int caseNumber, string structuralElement, string typeOfTrap, double waterDepthMeterMsl, SeismicDatabase seismicDatabase, Resources inPlaceResources,
            Resources recoverableResources, ReservoirInfo reservoir, Probability probability, ProspectParameters parameters, double temperatureTopRes, double pressureTopRes, string cutoffCriteria1,
            string cutoffCriteria2, string cutoffCriteria3) : base(polygonData) {

            _comments = comments;
            ContentId = contentId;
            Name = name;
            Block = block;
            ProspectType = prospectType;
            Case = hcCase;
            ReportedByCompany = reportedByCompany;
            ReferenceDocument = referenceDocument;
            AssessmentYear = assessmentYear;
            CaseNumber = caseNumber;
            StructuralElement = structuralElement;
            TypeOfTrap = typeOfTrap;
            WaterDepthMeterMsl = waterDepthMeterMsl;
            SeismicDatabase = seismicDatabase;
            InPlaceResources = inPlaceResources;
            RecoverableResources = recoverableResources;
            Reservoir = reservoir;
            Probability = probability;
            Parameters = parameters;
            TemperatureTopRes = temperatureTopRes;
            PressureTopRes = pressureTopRes;
            CutoffCriteria1 = cutoffCriteria1;
            CutoffCriteria2 = cutoffCriteria2;
            CutoffCriteria3 = cutoffCriteria3;
        }

        /// <summary>
        /// Plain string concatenation with no separator: appending "b" to "a" gives "ab". If the
        /// comments are still null, C# concatenation treats null as empty, so the result is just
        /// the appended text.
        /// </summary>
        public void AppendComment(string comment) {
            _comments += comment;
        }
    }
}
