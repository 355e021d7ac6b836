/*
 * Feeds prospect GeoJSON Features and raw database records to NpdProspectIoJsonNet and checks the
 * prospects it builds. ProspectFeature makes one valid Feature whose properties each test may
 * change before it is serialised, so every case differs from the base only in the keys it touches.
 * The Feature loader reads numeric codes, comma decimals and JSON held inside strings. It falls
 * back when an id can't be used, and it throws on a missing required key or an outline that is not
 * a Polygon. The raw loader reads enums by name and sections as nested objects.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.NPD.Prospect;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorvorio.Tests.SharedModels
{
    /// <summary>
    /// A prospect GeoJSON Feature read by the shared NpdProspectIoJsonNet, as the prospect manager
    /// and the shape import read the prospect files.
    /// </summary>
    public class NpdProspectIoTests
    {
        private const string ContentId = "5d2f8c1e-3b4a-4c6d-8e9f-0a1b2c3d4e5f";

        /// <summary>
        /// Builds the base Feature: a closed triangle outline in GeoJSON longitude, latitude order,
        /// plus the property set the loader reads. Probability is JSON inside a string, and
        /// sections left unset are empty strings.
        /// </summary>
        private static JObject ProspectFeature(Action<JObject> change = null)
        {
            var props = new JObject
            {
                ["Name"] = "Gullhorn", ["ContentId"] = ContentId, ["Type"] = "1", ["Case"] = "2",
                ["Play"] = "Upper Jurassic", ["Block"] = "25/7", ["ReportedByCompany"] = "Fjord Petro",
                ["ReferenceDocument"] = "APA 2021", ["AssessmentYear"] = 2021, ["CaseNumber"] = 1,
                ["StructuralElement"] = "Utsira High", ["TypeOfTrap"] = "Structural",
                ["WaterDepthMeterMsl"] = "112,5", ["SeismicDatabase"] = 1,
                ["InPlaceResources"] = "", ["RecoverableResources"] = "", ["Reservoir"] = "",
                ["Probability"] = "{\"TotalCase\":0.32,\"OilCase\":0.2}", ["Parameters"] = "",
                ["TemperatureTopRes"] = 95.0, ["PressureTopRes"] = null,
                ["CutoffCriteria1"] = "", ["CutoffCriteria2"] = "", ["CutoffCriteria3"] = "",
                ["Comments"] = "Drill-ready", ["Source"] = "Own", ["Evaluation"] = "", ["Result"] = "",
                ["MainRisk"] = "Seal"
            };
            var feature = new JObject
            {
                ["type"] = "Feature",
                ["geometry"] = JObject.Parse(@"{""type"":""Polygon"",""coordinates"":[[[2.0,59.0],[2.5,59.0],[2.5,59.5],[2.0,59.0]]]}"),
                ["properties"] = props
            };
            // The callback runs after props is placed in the feature; this works because the
            // feature holds the same JObject, so the changes show up in the returned Feature.
            change?.Invoke(props);
            return feature;
        }

        [Fact]
        public void ProspectFeatureLoadsWithOutlineCodesAndNestedSections()
        {
            var prospect = new NpdProspectIoJsonNet().LoadFromText(ProspectFeature().ToString());

            Assert.Equal("Gullhorn", prospect.Name);
            Assert.Equal(Guid.Parse(ContentId), prospect.ContentId);
            // No ObjectId property is given, so it stays 0. The codes "1" and "2" read as Prospect
            // and OilAndGas, and SeismicDatabase 1 reads as ThreeDimensional.
            Assert.Equal(0, prospect.ObjectId);
            Assert.Equal(ProspectType.Prospect, prospect.ProspectType);
            Assert.Equal(HydrocarbonCase.OilAndGas, prospect.Case);
            Assert.Equal("Upper Jurassic", prospect.Play);
            Assert.Equal("25/7", prospect.Block);
            Assert.Equal(2021, prospect.AssessmentYear);
            Assert.Equal(112.5, prospect.WaterDepthMeterMsl);
            Assert.Equal(SeismicDatabase.ThreeDimensional, prospect.SeismicDatabase);
            Assert.Equal(0.32, prospect.Probability.TotalCase);
            Assert.Equal(95.0, prospect.TemperatureTopRes);
            // A null PressureTopRes becomes NaN, and a missing BelongsToLicence becomes "Not Set".
            Assert.True(double.IsNaN(prospect.PressureTopRes));
            Assert.Equal("Drill-ready", prospect.Comments);
            Assert.Equal("Not Set", prospect.BelongsToLicence);
            var ring = Assert.Single(prospect.GetPolygon().Coordinates);
            // The closing point repeats the first, so the triangle's ring has four points.
            Assert.Equal(4, ring.Coordinates.Count);
            // The third point [2.5, 59.5] is read as longitude 2.5 and latitude 59.5, since
            // GeoJSON puts longitude first.
            Assert.Equal(59.5, ring.Coordinates[2].Latitude);
            Assert.Equal(2.5, ring.Coordinates[2].Longitude);
        }

        [Fact]
        public void WithoutAUsableContentIdTheObjectIdKeysTheProspect()
        {
            var text = ProspectFeature(p =>
            {
                p.Remove("Name");
                p["ProspectName"] = "Sølvrev";
                p["ContentId"] = "not-a-guid";
                p["ObjectId"] = "4711";
                p.Remove("Type");
                p["ProspectType"] = "7";
                p["Case"] = "Gas";
                p["SeismicDatabase"] = 5;
                p["BelongsToLicence"] = "PL 1101";
            }).ToString();

            var prospect = new NpdProspectIoJsonNet().LoadFromText(text);

            // ProspectName is used when Name is missing. An unparsable ContentId gives Guid.Empty
            // rather than an error, and the ObjectId given as text is read as 4711.
            Assert.Equal("Sølvrev", prospect.Name);
            Assert.Equal(Guid.Empty, prospect.ContentId);
            Assert.Equal(4711, prospect.ObjectId);
            // An unknown type code such as 7 reads as NotSet, and SeismicDatabase 5 reads as
            // TwoDimensional.
            Assert.Equal(ProspectType.NotSet, prospect.ProspectType);
            Assert.Equal(HydrocarbonCase.Oil, prospect.Case);
            Assert.Equal(SeismicDatabase.TwoDimensional, prospect.SeismicDatabase);
            Assert.Equal("PL 1101", prospect.BelongsToLicence);
        }

        [Fact]
        public void AMissingRequiredKeyOrANonPolygonOutlineFails()
        {
            var io = new NpdProspectIoJsonNet();
            var noBlock = ProspectFeature(p => p.Remove("Block"));
            var multi = ProspectFeature();
            multi["geometry"] = JObject.Parse(@"{""type"":""MultiPolygon"",""coordinates"":[[[[2.0,59.0],[2.5,59.0],[2.5,59.5],[2.0,59.0]]]]}");

            // Block is required, so its absence throws KeyNotFoundException. A MultiPolygon
            // outline throws InvalidCastException, because only a Polygon is accepted.
            Assert.Throws<KeyNotFoundException>(() => io.LoadFromText(noBlock.ToString()));
            Assert.Throws<InvalidCastException>(() => io.LoadFromText(multi.ToString()));
        }

        [Fact]
        public void RawDatabaseRecordNamesEnumsAndKeepsItsReference()
        {
            var io = new NpdProspectIoJsonNet();
            var record = @"{""Name"":""Gullhorn"",""ReferenceContentId"":""" + ContentId + @""",
                ""ProspectType"":""Lead"",""Case"":""Condensate"",""Play"":""Paleocene"",""SeismicDatabase"":1,
                ""Comments"":""Reviewed"",""Probability"":{""TotalCase"":0.18},
                ""Geometry"":{""type"":""Polygon"",""coordinates"":[[[2.0,59.0],[2.5,59.0],[2.5,59.5],[2.0,59.0]]]}}";

            // The raw record keeps its id in ReferenceContentId, names ProspectType as text and
            // holds Probability as an object rather than a string.
            var prospect = io.LoadFromRawDataCosmos(record);

            Assert.Equal(Guid.Parse(ContentId), prospect.ContentId);
            Assert.Equal(ProspectType.Lead, prospect.ProspectType);
            Assert.Equal(HydrocarbonCase.Oil, prospect.Case);
            Assert.Equal(SeismicDatabase.ThreeDimensional, prospect.SeismicDatabase);
            Assert.Equal(0.18, prospect.Probability.TotalCase);
            Assert.Equal("Reviewed", prospect.Comments);
            Assert.Single(prospect.GetPolygon().Coordinates);
            // The text "null" gives no prospect at all. A ReferenceContentId that is not a GUID
            // throws FormatException here, unlike the Feature loader, which gives Guid.Empty.
            Assert.Null(io.LoadFromRawDataCosmos("null"));
            Assert.Throws<FormatException>(() => io.LoadFromRawDataCosmos(@"{""Name"":""Gullhorn"",""ReferenceContentId"":""x""}"));
        }
    }
}
