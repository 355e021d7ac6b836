/*
 * Holds one assessment case of an NPD prospect as a mutable record in which Name and ProspectType
 * are fixed at construction and everything else can change later. The shorter constructors chain
 * down to the five-argument constructor, and the prospect-based one copies a single-case
 * prospect's fields on top of that. The full constructor sets everything itself. Section objects
 * can stay null until EnsureSections creates defaults, so code that reads InPlaceResources or
 * Probability without calling it first must handle null. Comments grows by concatenation through
 * AppendComment, while constructors write its backing field outright.
 */
using System;
using System.Globalization;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    /// <summary>
    /// One assessment case of a prospect. Resource, reservoir, probability and parameter sections
    /// can be null until EnsureSections is called.
    /// </summary>
    public class Case
    {
        /// <summary>
        /// Which case of how many, as "1 of 2"; stored in CaseNumber as its index.
        /// </summary>
        public enum ProspectCaseNumber
        {
            /// <summary>
            /// The underlying values follow declaration order from 0 to 5, so Case1Of1 is stored as
            /// 0 and Case2Of3 as 4. Reordering these members changes what stored CaseNumber values
            /// mean.
            /// </summary>
            Case1Of1,
            Case1Of2,
            Case1Of3,
            Case2Of2,
            Case2Of3,
            Case3Of3
        }

        /// <summary>
        /// Six choices, with "No" first.
        /// </summary>
        public static readonly String[] DhiCases = new [] { "No","Flatspot","AVO","Amplitude","Dispersion","CSEM" };
        /// <summary>
        /// Unlike DhiCases, each of these lists holds exactly one entry.
        /// </summary>
        public static readonly String[] PlayCases = new[] { "" };
        public static readonly String[] ReservoirCases = new[] { "" };
        public static readonly String[] SourceCases = new[] { "" };
        public static readonly String[] SealCases = new[] { "" };
        public static readonly String[] StructuralElementsCases = new[] { "" };

        /// <summary>
        /// Backing field for Comments. Constructors assign it directly, and inside this class every
        /// later change goes through AppendComment.
        /// </summary>
        private string _comments;

        /// <summary>
        /// Name and ProspectType have no setter, so they are fixed once a constructor has run.
        /// </summary>
        public string Name { get; }
        public string Block { get; set; }
        public ProspectType ProspectType { get; }
        public HydrocarbonCase HcCase { get; set; }
        public string ReportedByCompany { get; set; }
        public string ReferenceDocument { get; set; }
        public int AssessmentYear { get; set; }
        /// <summary>
        /// When the case is built from ProspectCaseNumber, this holds the enum's integer index, but
        /// any int can be assigned here.
        /// </summary>
        public int CaseNumber { get; set; }
        public string StructuralElement { get; set; }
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
        /// <summary>
        /// The cutoffs are text. The full constructor fills them from doubles, while the prospect
        /// constructor copies them as given.
        /// </summary>
        public string CutoffCriteria1 { get; set; }
        public string CutoffCriteria2 { get; set; }
        public string CutoffCriteria3 { get; set; }

        /// <summary>
        /// The private setter appends instead of replacing, so assigning through it concatenates
        /// onto existing text.
        /// </summary>
        public string Comments
        {
            // Returns null until a constructor or AppendComment supplies text.
            get { return _comments; }
            private set { AppendComment(value); }
        }

        public string Source { get; set; }
        public string Evaluation { get; set; }
        public string Result { get; set; }
        public string MainRisk { get; set; }

        public string Play { get; set; }
        public string BelongsToLicence { get; set; }

        /// <summary>
        /// No constructor sets this or NearestRelevantInfraKm, so both keep their default values
        /// until assigned.
        /// </summary>
        public ContentIdentifier NearestRelevantInfrastructure { get; set; }
        public double NearestRelevantInfraKm { get; set; }

        /// <summary>
        /// Builds an unnamed case whose name is null. Through the two-argument constructor its type
        /// and hydrocarbon case become NotSet and Play becomes "Not Set". For example, Case1Of2
        /// gives CaseNumber 1.
        /// </summary>
        public Case(ProspectCaseNumber caseNumber) : this(null, (int)caseNumber)
        {
        }

        /// <summary>
        /// The case that a single-case prospect holds.
        /// </summary>
        public Case(INpdProspect prospect) : this(prospect.Name, prospect.ProspectType, prospect.Case, prospect.Play, prospect.CaseNumber)
        {
            // The chained constructor never touches comments, so this starts the text from the
            // prospect's value instead of appending to anything.
            _comments = prospect.Comments;
            Block = prospect.Block;
            ReportedByCompany = prospect.ReportedByCompany;
            ReferenceDocument = prospect.ReferenceDocument;
            AssessmentYear = prospect.AssessmentYear;
            StructuralElement = prospect.StructuralElement;
            TypeOfTrap = prospect.TypeOfTrap;
            WaterDepthMeterMsl = prospect.WaterDepthMeterMsl;
            SeismicDatabase = prospect.SeismicDatabase;
            InPlaceResources = prospect.InPlaceResources;
            RecoverableResources = prospect.RecoverableResources;
            Reservoir = prospect.Reservoir;
            Probability = prospect.Probability;
            Parameters = prospect.Parameters;
            TemperatureTopRes = prospect.TemperatureTopRes;
            PressureTopRes = prospect.PressureTopRes;
            CutoffCriteria1 = prospect.CutoffCriteria1;
            CutoffCriteria2 = prospect.CutoffCriteria2;
            CutoffCriteria3 = prospect.CutoffCriteria3;
            Source = prospect.Source;
            Evaluation = prospect.Evaluation;
            Result = prospect.Result;
            MainRisk = prospect.MainRisk;
            BelongsToLicence = prospect.BelongsToLicence;
        }

        /// <summary>
        /// Fills the unknown fields with NotSet markers and the literal play text "Not Set", and
        /// leaves Comments null.
        /// </summary>
        public Case(string prospectName, int caseNumber) : this (prospectName, ProspectType.NotSet,
            HydrocarbonCase.NotSet, "Not Set", caseNumber)
        {
            
        }

        /// <summary>
        /// Each shorter constructor ends up here, including the prospect-based one. It sets only
        /// these five values and leaves the sections null.
        /// </summary>
        public Case(string prospectName, ProspectType prospectType, HydrocarbonCase hcCase, string play, int caseNumber)
        {
            Name = prospectName;
            ProspectType = prospectType;
            HcCase = hcCase;
            Play = play;
            CaseNumber = caseNumber;
        }

        /// <summary>
        /// Play is not among these parameters, so Play stays null, as do Source, Evaluation,
        /// Result, MainRisk and BelongsToLicence.
        /// </summary>
        public Case(string comments, string name, string block, ProspectType prospectType, HydrocarbonCase hcCase, string reportedByCompany, string referenceDocument, int assessmentYear, int caseNumber, string structuralElement, string typeOfTrap, double waterDepthMeterMsl, SeismicDatabase seismicDatabase, Resources inPlaceResources, Resources recoverableResources, ReservoirInfo reservoir, Probability probability, ProspectParameters parameters, double temperatureTopRes, double pressureTopRes, double cutoffCriteria1, double cutoffCriteria2, double cutoffCriteria3)
        {
            // This constructor sets the backing field directly, replacing any earlier comment
            // rather than appending to it.
            _comments = comments;
            Name = name;
            Block = block;
            ProspectType = prospectType;
            HcCase = hcCase;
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
            // Numeric cutoffs are stored as invariant-culture text, so 0.5 is always written "0.5"
            // and never "0,5".
            CutoffCriteria1 = cutoffCriteria1.ToString(CultureInfo.InvariantCulture);
            CutoffCriteria2 = cutoffCriteria2.ToString(CultureInfo.InvariantCulture);
            CutoffCriteria3 = cutoffCriteria3.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills only the sections that are null, so existing data is kept and repeated calls do
        /// nothing.
        /// </summary>
        public void EnsureSections()
        {
            // Each check stands alone, so a case that has reservoir data but no probability keeps
            // its reservoir and gains only a new Probability.
            if (InPlaceResources == null)
            {
                InPlaceResources = new Resources();
            }

            if (RecoverableResources == null)
            {
                RecoverableResources = new Resources();
            }

            if (Reservoir == null)
            {
                Reservoir = new ReservoirInfo();
            }

            if (Probability == null)
            {
                Probability = new Probability();
            }

            if (Parameters == null)
            {
                Parameters = new ProspectParameters();
            }
        }

        /// <summary>
        /// Concatenates with no separator: "a" then "b" gives "ab". A null start counts as empty.
        /// </summary>
        public void AppendComment(string comment)
        {
            // An appended null adds nothing, so "a" plus null stays "a". A null start with a null
            // comment yields an empty string rather than null.
            _comments += comment;
        }
    }
}
