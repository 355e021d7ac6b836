/*
 * Builds an application-area GeoJSON Feature with JObject, optionally edited by a callback, and
 * reads it with ApplicationAreaIoJsonNet.LoadFromText. The tests fix the property mapping and type
 * conversion, and the fallback keys ApplicationName and Id. They also fix the defaults for a blank
 * id and a missing name, and which bad inputs throw instead of getting a default.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.NPD.Applications;
using Newtonsoft.Json.Linq;
using Xunit;
using ApplicationAreaIoJsonNet = Dorvorio.IO.NPD.Applications.ApplicationAreaIoJsonNet;

namespace Dorvorio.Tests.SharedModels
{
    /// <summary>
    /// An application-area GeoJSON Feature read by the ApplicationAreaIoJsonNet that the import and the
    /// application manager use.
    /// </summary>
    public class ApplicationAreaIoTests
    {
        /// <summary>
        /// Returns the feature as text. The callback edits the property object before it is
        /// wrapped, so a test can drop, rename or blank single keys.
        /// </summary>
        private static string AreaFeature(Action<JObject> change = null)
        {
            // Some values need conversion by the loader: ApplicationYear is the string "2021",
            // ContentId is a GUID string, and PartnerApplicantNames holds a null entry.
            var props = new JObject
            {
                ["Name"] = "APA 2021 North", ["ContentId"] = "0b5c3a43-6f0e-4f43-9a53-2f1d6d0e9b10", ["ObjectId"] = 17,
                ["OperatorApplicantName"] = "Nordkapp Energi", ["PartnerApplicantNames"] = new JArray("Fjord Petro", null),
                ["ApplicationYear"] = "2021", ["Stratigraphic"] = "NO", ["ApplicationNo"] = 3, ["Comments"] = "First round"
            };
            change?.Invoke(props);
            // The geometry is a MultiPolygon of two closed triangles.
            return new JObject
            {
                ["type"] = "Feature",
                ["geometry"] = JObject.Parse(@"{""type"":""MultiPolygon"",""coordinates"":[
                    [[[2.0,60.0],[3.0,60.0],[3.0,61.0],[2.0,60.0]]], [[[4.0,62.0],[5.0,62.0],[5.0,63.0],[4.0,62.0]]]]}"),
                ["properties"] = props
            }.ToString();
        }

        [Fact]
        public void AreaFeatureLoadsWithOutlineApplicantsAndNumbers()
        {
            var area = new ApplicationAreaIoJsonNet().LoadFromText(AreaFeature());

            Assert.Equal("ApplicationArea", area.ContentType);
            Assert.Equal("APA 2021 North", area.Name);
            Assert.Equal(Guid.Parse("0b5c3a43-6f0e-4f43-9a53-2f1d6d0e9b10"), area.ContentId);
            Assert.Equal(17, area.ObjectId);
            Assert.Equal("Nordkapp Energi", area.OperatorApplicantName);
            // The null partner entry comes back as an empty string.
            Assert.Equal(new[] { "Fjord Petro", "" }, area.PartnerApplicantNames);
            // The string year is parsed to the integer 2021.
            Assert.Equal(2021, area.ApplicationYear);
            Assert.Equal("NO", area.Stratigraphic);
            Assert.Equal(3, area.ApplicationNo);
            Assert.Equal("First round", area.Comments);
            var polygons = area.GetMultiPolygon().Coordinates;
            Assert.Equal(2, polygons.Count);
            // The second polygon's third point [5.0, 63.0] reads as longitude 5 and latitude 63.
            Assert.Equal(63.0, polygons[1].Coordinates[0].Coordinates[2].Latitude);
            Assert.Equal(5.0, polygons[1].Coordinates[0].Coordinates[2].Longitude);
        }

        [Fact]
        public void ApplicationNameAndIdStandInForNameAndContentId()
        {
            // With Name and ContentId removed, ApplicationName and Id are used in their place.
            var area = new ApplicationAreaIoJsonNet().LoadFromText(AreaFeature(p =>
            {
                p.Remove("Name");
                p.Remove("ContentId");
                p["ApplicationName"] = "APA 2021 South";
                p["Id"] = "7e0c4a55-1d2b-4c3e-8f90-123456789abc";
            }));

            Assert.Equal("APA 2021 South", area.Name);
            Assert.Equal(Guid.Parse("7e0c4a55-1d2b-4c3e-8f90-123456789abc"), area.ContentId);
        }

        [Fact]
        public void ABlankIdGetsAFreshGuidAndNoNameGivesNA()
        {
            var io = new ApplicationAreaIoJsonNet();
            var text = AreaFeature(p =>
            {
                p.Remove("Name");
                p["ContentId"] = "";
            });

            // Loading the same text twice gives two different GUIDs, so a blank id gets a new GUID
            // on every load.
            var first = io.LoadFromText(text);
            var second = io.LoadFromText(text);

            // With no Name and no ApplicationName, the name becomes "N/A".
            Assert.Equal("N/A", first.Name);
            Assert.NotEqual(Guid.Empty, first.ContentId);
            Assert.NotEqual(first.ContentId, second.ContentId);
        }

        [Fact]
        public void AMissingKeyOrAMalformedContentIdFails()
        {
            var io = new ApplicationAreaIoJsonNet();

            // A missing required key such as ApplicationNo throws KeyNotFoundException, and a
            // ContentId that is not a GUID throws FormatException.
            Assert.Throws<KeyNotFoundException>(() => io.LoadFromText(AreaFeature(p => p.Remove("ApplicationNo"))));
            Assert.Throws<FormatException>(() => io.LoadFromText(AreaFeature(p => p["ContentId"] = "APA-17")));
        }
    }
}
