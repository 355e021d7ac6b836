/*
 * Builds application areas from GeoJSON in two separate ways. LoadFromText deserializes one
 * feature with GeoJSON.Net and reads its properties under one set of key names. Load parses a
 * whole file with JObject and reads each entry of its features array under a different set of
 * keys, passing the coordinates through WktParser. LoadFromText keeps or derives an id from
 * ContentId or Id and logs then rethrows any error, while Load always assigns a fresh Guid.
 */
using Dorvorio.Shared.Models.NPD.Applications;
using System.Collections.Generic;
using GeoJSON.Net.Feature;
using System;
using Newtonsoft.Json;
using GeoJSON.Net.Geometry;
using System.IO;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.IO.WKT;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Dorvorio.IO.NPD.Applications
{
    public class ApplicationAreaIoJsonNet : IApplicationAreaIo
    {
        public IApplicationArea LoadFromText(string jsonString)
        {
            IApplicationArea item = null;

            try
            {
                // DESERIALIZE THE JSON TO GEOJSON
                if (!jsonString.Contains("properties"))
                {
                    // Text without the word properties is only logged; deserialization still goes
                    // ahead.
                    UnityEngine.Debug.Log(jsonString);
                }

                var feature = JsonConvert.DeserializeObject<Feature>(jsonString);

                // THE PROPERTIES KEY IN A GEO JSON FILE
                var featureProperties = feature.Properties;

                var geometry = GeoJsonParsingUtils.ToMultiPolygon(feature.Geometry);

                // EXTRACT NAME, PREFER NAME BEFORE APPLICATION NAME
                var name = "N/A";
                // Name wins over ApplicationName, and if neither key exists the name stays N/A.
                if (featureProperties.ContainsKey("Name"))
                {
                    name = GeoJsonParsingUtils.TryParseString(featureProperties["Name"]);
                }
                else
                {
                    if (featureProperties.ContainsKey("ApplicationName"))
                    {
                        name = GeoJsonParsingUtils.TryParseString(featureProperties["ApplicationName"]);
                    }
                }

                // EXTRACT CONTENT ID
                var contentId = Guid.Empty;
                // The id comes from ContentId if that key exists, otherwise from Id; a null or
                // empty value, or neither key, yields a new random Guid, while a non-empty value
                // that is not a Guid makes Guid.Parse throw.
                if (featureProperties.ContainsKey("ContentId"))
                {
                    if (featureProperties["ContentId"] == null || featureProperties["ContentId"].ToString().Equals(string.Empty))
                    {
                        // GENERATE RANDOM GUID
                        contentId = Guid.NewGuid();
                    }
                    else
                    {
                        contentId = Guid.Parse(GeoJsonParsingUtils.TryParseString(featureProperties["ContentId"]));
                    }
                }
                else if (featureProperties.ContainsKey("Id"))
                {
                    if (featureProperties["Id"] == null || featureProperties["Id"].ToString().Equals(string.Empty))
                    {
                        // GENERATE RANDOM GUID
                        contentId = Guid.NewGuid();
                    }
                    else
                    {
                        contentId = Guid.Parse(GeoJsonParsingUtils.TryParseString(featureProperties["Id"]));
                    }
                }
                else
                {
                    // GENERATE RANDOM GUID
                    contentId = Guid.NewGuid();
                }

                item = new ApplicationArea(name, contentId, geometry);
                // These keys are read by indexer, so a missing key throws KeyNotFoundException,
                // and a null ObjectId, ApplicationYear or ApplicationNo value fails at ToString.
                item.ObjectId = Conversions.ParseInt(featureProperties["ObjectId"].ToString());
                item.OperatorApplicantName = GeoJsonParsingUtils.TryParseString(featureProperties["OperatorApplicantName"]);
                item.PartnerApplicantNames = GeoJsonParsingUtils.TryParseStringArray(featureProperties["PartnerApplicantNames"]);
                item.ApplicationYear = Conversions.ParseInt(featureProperties["ApplicationYear"].ToString());
                item.Stratigraphic = GeoJsonParsingUtils.TryParseString(featureProperties["Stratigraphic"]);
                item.ApplicationNo = Conversions.ParseInt(featureProperties["ApplicationNo"].ToString());
                item.Comments = GeoJsonParsingUtils.TryParseString(featureProperties["Comments"]);
            }
            catch (KeyNotFoundException e)
            {
                // Both handlers only log the message before rethrowing, so the caller still
                // receives the original exception.
                UnityEngine.Debug.LogError(e.Message);
                throw;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
                throw;
            }

            return item;
        }

        public IList<IApplicationArea> Load(string source)
        {
            IList<IApplicationArea> applicationAreas = new List<IApplicationArea>();

            string content = File.ReadAllText(source);
            // Every :null becomes the string "null" before parsing, so null properties arrive as
            // the text null; the replace matches only where no whitespace follows the colon.
            var json = JObject.Parse(content.Replace(":null", ":\"null\""));

            var itemCount = json["features"].Count();
            for (int i = 0; i < itemCount; i++)
            {
                var itemProperties = json["features"][i]["properties"];

                // Only the coordinates array, as JSON text, is handed to WktParser; the geometry
                // type is not read.
                var itemCoordinates = WktParser.ParseData(json["features"][i]["geometry"]["coordinates"].ToString());

                // The name gets Unnamed Apa Area as its default, and each area receives a new
                // Guid, so ids differ between two loads of the same file.
                IApplicationArea currentApplicationArea = new ApplicationArea(
                    Conversions.ParseText(itemProperties.Value<string>("ApplicationName"), "Unnamed Apa Area")
                    , System.Guid.NewGuid()
                    , itemCoordinates);

                // Keys here (OBJECTID, ApplicantOperator, ApplicantPartner, Stratigrap, NPDApplNo)
                // differ from those in LoadFromText; a key absent from the properties object gives
                // null to the Conversions helper.
                currentApplicationArea.ObjectId = Conversions.ParseInt(itemProperties.Value<string>("OBJECTID"));
                currentApplicationArea.OperatorApplicantName = Conversions.ParseText(itemProperties.Value<string>("ApplicantOperator"), string.Empty);
                currentApplicationArea.PartnerApplicantNames = Conversions.ParseTextArray(itemProperties.Value<string[]>("ApplicantPartner"));
                currentApplicationArea.ApplicationYear = Conversions.ParseInt(itemProperties.Value<string>("ApplicationYear"));
                // Stratigraphic is given NO as its default value.
                currentApplicationArea.Stratigraphic = Conversions.ParseText(itemProperties.Value<string>("Stratigrap"), "NO");
                currentApplicationArea.ApplicationNo = Conversions.ParseInt(itemProperties.Value<string>("NPDApplNo"));
                currentApplicationArea.Comments = Conversions.ParseText(itemProperties.Value<string>("Comments"), string.Empty);

                applicationAreas.Add(currentApplicationArea);
            }

            return applicationAreas;
        }
    }
}
