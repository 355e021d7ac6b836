/*
 * Flat, fully settable carrier for an application area's raw data, with dates and country code
 * kept as strings rather than typed values. The single constructor normalizes input: most null
 * strings become empty strings, a null participant array becomes an empty one, and a null work
 * program becomes a fresh empty one. Readers of those members therefore need no null checks.
 * Blocks, ReferenceContentId, Geometry and DataProvider are stored exactly as passed and may be
 * null.
 */
using System;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.Assets;
using Dorvorio.Models.DataSourceLayer;

namespace Dorvorio.Shared.Models.NOD.Applications
{
    public class ApplicationAreaRawCosmosDto
    {
        public String Name { get; set; }

        public int ObjectId { get; set; }

        public LicenceType LicenceType { get; set; }

        public String[] Blocks { get; set; }

        public string Operator { get; set; }

        public int ApplicationYear { get; set; }

        public String ApplicationId { get;  set; }

        public int ApplicationNo { get; set; }

        public String Region { get;  set; }

        public String Stratigraphic { get;  set; }

        public string StratigraphicDelimitation { get;  set; }

        public String LicenseReferenceForAdditionalAcreage { get;  set; }

        public String ApplicationDeliveredBy { get;  set; }

        public String FeePaidBy { get;  set; }

        public String Comments { get;  set; }

        /// <summary>
        /// Dates stay as text: the constructor does no parsing, so any format passes through
        /// unchanged and a null becomes "".
        /// </summary>
        public string ExpectedDateGranted { get;  set; }

        public string ExpectedDateValidTo { get;  set; }
        
        public Participant[] Participants { get;  set; }

        public WorkProgram WorkProgram { get;  set; }

        /// <summary>
        /// Private, so it can only be set through the constructor and cannot be read by outside
        /// callers.
        /// </summary>
        private DataProviderDto DataProvider { get; set; }

        public string CountryCode { get; set; }
        public string ReferenceContentId { get; set; }
        public MultiPolygon Geometry { get; set; }



        
        /// <summary>
        /// The operator parameter carries the verbatim @ prefix because operator is a C# keyword.
        /// </summary>
        public ApplicationAreaRawCosmosDto(
            string name, 
            int objectId, 
            string[] blocks,
            string @operator, 
            int applicationYear, 
            string applicationId, 
            int applicationNo, 
            string region,
            string stratigraphic, 
            string stratigraphicDelimitation, 
            string licenseReferenceForAdditionalAcreage,
            string applicationDeliveredBy, 
            string feePaidBy, 
            string expectedDateGranted, 
            string expectedDateValidTo, 
            string comments, 
            Participant[] participants, 
            WorkProgram workProgram, 
            DataProviderDto dataProvider,
            string countryCode,
            string referenceContentId,
            MultiPolygon geometry)
        {
            Name = name ?? "";
            ObjectId = objectId;
            // Unlike the neighbouring strings, Blocks gets no default and stays null if null is
            // passed.
            Blocks = blocks;
            Operator = @operator ?? "";
            ApplicationYear = applicationYear;
            ApplicationNo = applicationNo;
            ApplicationId = applicationId ?? "";

            Region = region ?? "";
            Stratigraphic = stratigraphic ??"";
            StratigraphicDelimitation = stratigraphicDelimitation ?? "";
            LicenseReferenceForAdditionalAcreage = licenseReferenceForAdditionalAcreage ?? "";
            ApplicationDeliveredBy = applicationDeliveredBy ?? "";
            FeePaidBy = feePaidBy ?? "";
            ExpectedDateGranted = expectedDateGranted ?? "";
            ExpectedDateValidTo = expectedDateValidTo ?? "";

            Comments = comments ?? "";
            DataProvider = dataProvider;
            CountryCode = countryCode ?? "";
            // ReferenceContentId is not defaulted, unlike CountryCode above it, so it can remain
            // null.
            ReferenceContentId = referenceContentId;
            Geometry = geometry;

            // Array.Empty supplies a shared zero-length array rather than allocating a new one per
            // instance.
            Participants = participants ?? Array.Empty<Participant>();
            WorkProgram = workProgram ?? new WorkProgram();
        }
        
    }
}
