/*
 * Turns one GeoJSON Feature string into an IApplicationArea. The text is deserialized with
 * Newtonsoft, its geometry becomes a multipolygon and its properties fill the name, content ID and
 * application fields. Any exception is written to the console and rethrown, so a returned zone is
 * never null.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.GeoJson;
using GeoJSON.Net.Feature;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.NPD.Applications
{
    /// <summary>
    /// Class contains methods to read/parse GeoJSON containing shapes of zones into the format used by the LAB
    /// </summary>
    public class ApplicationAreaIoJsonNet : IApplicationAreaIo
    {
        public IApplicationArea LoadFromText(string jsonString)
        {
            IApplicationArea zone = null;
            
            try
            {
                // Text without "properties" is only printed; parsing still goes on and may fail
                // below.
                if (!jsonString.Contains("properties"))
                {
                    Console.WriteLine(jsonString);
                }
                var feature = JsonConvert.DeserializeObject<Feature>(jsonString);
                var poly = GeoJsonParsingUtils.ToMultiPolygon(feature.Geometry);
                var dic = feature.Properties;
                
                var zoneName = "N/A";
                // Name wins over ApplicationName; with neither present the zone is called "N/A".
                if (dic.ContainsKey("Name"))
                {
                    zoneName = GeoJsonParsingUtils.TryParseString (dic["Name"]);
                }
                else if (dic.ContainsKey("ApplicationName"))
                {
                    zoneName = GeoJsonParsingUtils.TryParseString (dic["ApplicationName"]);
                }
                
                var contentId = Guid.Empty;
                // ContentId is read first, then Id. A missing, null or empty value gets a new
                // random GUID, so the same input read twice gives different IDs.
                if (dic.ContainsKey("ContentId"))
                {
                    if (dic["ContentId"] == null || dic["ContentId"].ToString().Equals(string.Empty))
                    {
                        contentId = Guid.NewGuid();
                    }
                    else
                    {
                        // Non-GUID text makes Guid.Parse throw; that exception is logged and
                        // rethrown by the general catch.
                        contentId = Guid.Parse(GeoJsonParsingUtils.TryParseString (dic["ContentId"]));
                    }
                }
                else if (dic.ContainsKey("Id"))
                {
                    // Seems like this is the case for the zone data
                    if (dic["Id"] == null || dic["Id"].ToString().Equals(string.Empty))
                    {
                        contentId = Guid.NewGuid();
                    }
                    else
                    {
                        contentId = Guid.Parse(GeoJsonParsingUtils.TryParseString (dic["Id"]));
                    }
                }
                else
                {
                    contentId = Guid.NewGuid();
                }

            
                // The remaining properties use the indexer, so each key from ObjectId to Comments
                // must exist or KeyNotFoundException is thrown. Unparseable integer values become
                // 0 through ParseInt.
                zone = new ApplicationArea(zoneName, contentId, poly)
                {
                    ObjectId = Internal.Utils.Conversions.ParseInt (dic["ObjectId"].ToString ()),
                    OperatorApplicantName = GeoJsonParsingUtils.TryParseString (dic["OperatorApplicantName"]),
                    PartnerApplicantNames = GeoJsonParsingUtils.TryParseStringArray (dic["PartnerApplicantNames"]),
                    ApplicationYear = Internal.Utils.Conversions.ParseInt (dic["ApplicationYear"].ToString ()),
                    Stratigraphic = GeoJsonParsingUtils.TryParseString (dic["Stratigraphic"]),
                    ApplicationNo = Internal.Utils.Conversions.ParseInt (dic["ApplicationNo"].ToString ()),
                    Comments = GeoJsonParsingUtils.TryParseString (dic["Comments"])
                };
            }
            catch (KeyNotFoundException notFoundException)
            {
                // Only the message is written, then the original exception is rethrown with its
                // stack intact.
                Console.Write(notFoundException.Message);
                throw;
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                throw;
            }

            return zone;
        }

    }
}
