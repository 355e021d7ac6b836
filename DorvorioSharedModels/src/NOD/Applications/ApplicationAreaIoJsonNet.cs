/*
 * Turns text into application areas by two routes. LoadFromText reads a GeoJSON feature: its
 * geometry becomes a multipolygon, and its properties are looked up key by key, several with an
 * alternative key or a default, before the ApplicationArea constructor runs and optional fields
 * are set on the result. LoadFromRawDataCosmos deserialises a stored DTO whose fields already have
 * the right names and copies them across, parsing only the id, the country code and the two dates.
 * Both routes need name, object id, operator, country, content id and geometry ready before the
 * constructor is called.
 */
using System;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.Shared.Models.NOD.Prospect;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.NOD.Applications
{
    /// <summary>
    /// Builds application areas from a map-feature JSON document or from a stored JSON document.
    /// </summary>
    public class ApplicationAreaIoJsonNet : IApplicationAreaIo
    {
        /// <summary>
        /// Never returns null: either the area is fully built and returned, or an exception is
        /// logged by its message and rethrown.
        /// </summary>
        public IApplicationArea LoadFromText(string jsonString)
        {
            IApplicationArea area = null;

            try
            {
                // Writes the whole text to the console when it lacks a properties object, before
                // parsing goes on.
                if (!jsonString.Contains("properties"))
                {
                    Console.WriteLine(jsonString);
                }
                // A null jsonString has already thrown at the Contains check above; text that is
                // the JSON literal null gives a null feature, and reading its Geometry then
                // throws.
                var feature = JsonConvert.DeserializeObject<Feature>(jsonString);


                var geo =
                    GeoJsonParsingUtils.ToMultiPolygon(feature.Geometry);



                var props = feature.Properties;
                var name = "N/A";

                // Name falls back to ApplicationName, then to "N/A".
                if (props.TryGetValue("Name", out var nameCand))
                {
                    // Once Name is found, ApplicationName is not consulted, even when Name holds
                    // an empty string.
                    name = GeoJsonParsingUtils.TryParseString(nameCand);
                }else if (props.TryGetValue("ApplicationName", out var appNameCand))
                {
                    name = GeoJsonParsingUtils.TryParseString(appNameCand);
                }

                var contentId = Guid.Empty;

                // A present but empty id gets a fresh Guid, as does a missing id. A non-empty id
                // that is not a Guid throws and fails the whole load.
                if (props.TryGetValue("ContentId", out var contentIdCand))
                {
                    // ToString is called on the raw value, so a JSON null under ContentId throws
                    // here instead of getting a fresh Guid.
                    if (!string.IsNullOrEmpty(contentIdCand.ToString()))
                    {
                        contentId = Guid.Parse(GeoJsonParsingUtils.TryParseString(contentIdCand));
                    }
                    else
                    {
                        contentId = Guid.NewGuid();
                    }
                }else if (props.TryGetValue("Id", out var idCand))
                {
                    // Id is read only when ContentId is absent, so an empty ContentId wins over a
                    // valid Id and yields a fresh Guid.
                    if (!string.IsNullOrEmpty(idCand.ToString()))
                    {
                        contentId = Guid.Parse(GeoJsonParsingUtils.TryParseString(idCand));
                    }
                    else
                    {
                        contentId = Guid.NewGuid();
                    }
                }
                else
                {
                    contentId = Guid.NewGuid();
                }

                // -999 marks an area whose object id was not found under either spelling.
                var objectId = -999;
                if (props.TryGetValue("ObjectId", out var objectIdCand))
                {
                    // Any present value replaces -999 with what ParseInt returns, even when the
                    // text does not parse as a number.
                    objectId = objectIdCand.ToString().ParseInt();
                }else if (props.TryGetValue("OBJECTID", out var objectIdValue))
                {
                    objectId = objectIdValue.ToString().ParseInt();
                }

                var countryCode = Country.NotSet;

                if (props.TryGetValue("CountryCode", out var countryCodeCand))
                {
                    // Without a CountryCode key the area keeps Country.NotSet.
                    countryCode = CountryUtils.TryParseCountryEnum(countryCodeCand.ToString());
                }

                // The operator stays the literal text NotSet when neither Operator nor
                // OperatorApplicantName is present.
                var operatorName = "NotSet";
                if (props.TryGetValue("Operator", out var opCand))
                {
                    operatorName = GeoJsonParsingUtils.TryParseString(opCand);

                } else if (props.TryGetValue("OperatorApplicantName", out var opAppCand))
                {
                    operatorName = GeoJsonParsingUtils.TryParseString(opAppCand);
                }

                // The area is built once the core fields are known; the optional properties below
                // are set on it afterwards.
                area = new ApplicationArea(name, objectId, operatorName, countryCode, contentId, geo);

                if (props.TryGetValue("Blocks", out var blocksCand))
                {
                    var stringArray = GeoJsonParsingUtils.TryParseStringArray(blocksCand);
                    // Blocks, ApplicationId and Region are set only when their key exists;
                    // otherwise the area keeps whatever the constructor gave them.
                    area.Blocks = stringArray;
                }
                if (props.TryGetValue("ApplicationId", out var appIdCand))
                {
                    // Unlike its neighbours this reads ToString directly, so a JSON null here
                    // throws rather than giving an empty string.
                    area.ApplicationId = appIdCand.ToString();
                }
               
                if (props.TryGetValue("Region", out var regionCand))
                {
                    area.Region = GeoJsonParsingUtils.TryParseString(regionCand);
                }

                // Stratigraphic, ApplicationYear, ApplicationNo and Comments are read by indexer,
                // so a missing key throws KeyNotFoundException and the load fails.
                area.Stratigraphic = GeoJsonParsingUtils.TryParseString(props["Stratigraphic"]);

                if (props.TryGetValue("StratigraphicDelimitation", out var stratDelimCand))
                {
                    area.StratigraphicDelimitation = GeoJsonParsingUtils.TryParseString(stratDelimCand);
                }
                if (props.TryGetValue("LicenseReferenceForAdditionalAcreage", out var licRefAdditionalAcreage))
                {
                    area.LicenseReferenceForAdditionalAcreage = GeoJsonParsingUtils.TryParseString(licRefAdditionalAcreage);
                }

                // A present but non-numeric year does not throw; it takes whatever ParseInt
                // returns.
                area.ApplicationYear = props["ApplicationYear"].ToString().ParseInt();

                

                area.ApplicationNo = props["ApplicationNo"].ToString().ParseInt();

                if (props.TryGetValue("ApplicationDeliveredBy", out var appDelveredByCand))
                {
                    area.ApplicationDeliveredBy = GeoJsonParsingUtils.TryParseString(appDelveredByCand);
                }

                if (props.TryGetValue("FeePaidBy", out var feePaidByCand))
                {
                    area.FeePaidBy = GeoJsonParsingUtils.TryParseString(feePaidByCand);
                }

                // An unparsable date leaves the field at DateTime.MinValue instead of failing.
                // Parsing follows the current culture.
                if (props.TryGetValue("ExpectedDateGranted", out var expectedDateGrantedCand))
                {
                    if (DateTime.TryParse(expectedDateGrantedCand.ToString(), out var parseExpectedDateGranted))
                    {
                        area.ExpectedDateGranted = parseExpectedDateGranted;
                    }
                }

                if (props.TryGetValue("ExpectedDateValidTo", out var expectedDateValidToCand))
                {
                    if (DateTime.TryParse(expectedDateValidToCand.ToString(), out var parseExpectedDateValidTo))
                    {
                        area.ExpectedDateValidTo = parseExpectedDateValidTo;
                    }
                }
                // Participants and WorkProgram are nested JSON strings. A bad one is logged and
                // skipped, so the area still loads without it.
                if (props.TryGetValue("Participants", out var participantsCand))
                {
                    // This TryParseString turns a null value into an empty string, so the Equals
                    // check below cannot throw and an empty value skips parsing.
                    string ps = Prospect.Utils.TryParseString(participantsCand);
                    if (!ps.Equals(""))
                    {
                        try
                        {
                            var participants = JsonConvert.DeserializeObject<System.Collections.Generic.List<Participant>>(ps);
                            if (participants != null)
                            {
                                foreach (var p in participants)
                                {
                                    // Items are added to the area's existing list instead of
                                    // replacing it.
                                    area.Participants.Add(p);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The full exception, stack trace included, goes to the console; the
                            // area is still returned without these participants.
                            Console.WriteLine(e);
                        }
                    }
                }

                if (props.TryGetValue("WorkProgram", out var workProgramCand))
                {
                    string ps = Prospect.Utils.TryParseString(workProgramCand);
                    if (!ps.Equals(""))
                    {
                        try
                        {
                            // Parsed into a separate WorkProgram first, so a parse failure leaves
                            // the area's own work programme untouched.
                            var workProgram = JsonConvert.DeserializeObject<WorkProgram>(ps);
                            if (workProgram != null)
                            {
                                // Values are copied into the area's own work programme instead of
                                // replacing it, keeping the instance made by the constructor.
                                area.WorkProgram.ExtensionPeriod = workProgram.ExtensionPeriod;
                                area.WorkProgram.UseWorkProgramFromAnotherLicense =
                                    workProgram.UseWorkProgramFromAnotherLicense;
                                // A null Phases list throws here after the extension period and
                                // flag were already copied; the catch below then keeps that
                                // partial work programme.
                                foreach (var i in workProgram.Phases)
                                {
                                    area.WorkProgram.AddPhase(i);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                }

                // Comments is read last; if its key is missing, everything above has been set but
                // the area is discarded because the exception is rethrown.
                area.Comments = GeoJsonParsingUtils.TryParseString(props["Comments"]);
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                Console.Write(e.Message);
                // A bare throw keeps the original stack trace; this handler does the same as the
                // general one below, so KeyNotFoundException gets no different treatment.
                throw;
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                throw;
            }

            // Reached only when no exception was thrown, so area is never null here.
            return area;
        }
        

        /// <summary>
        /// Returns null when the text deserialises to null. ReferenceContentId must hold a valid
        /// Guid, else Guid.Parse throws.
        /// </summary>
        public IApplicationArea LoadFromRawDataCosmos(string text)
        {
            var area = JsonConvert.DeserializeObject<ApplicationAreaRawCosmosDto>(text);

            if (area == null)
            {
                return null;
            }

            var name = area.Name;
            var contentId = Guid.Parse(area.ReferenceContentId);
            var objectId = area.ObjectId;
            // Operator comes straight from the DTO; unlike LoadFromText there is no NotSet
            // fallback for a missing operator.
            var countryCode = CountryUtils.TryParseCountryEnum(area.CountryCode);

            

            // The stored geometry is passed as it is, without the conversion LoadFromText applies
            // to a feature's geometry.
            var dto = new ApplicationArea(name, objectId, area.Operator, countryCode, contentId, area.Geometry);
        
            // These are plain copies with no parsing or defaults, so null values in the stored
            // item pass through to the area.
            dto.Blocks = area.Blocks;
            dto.ApplicationYear = area.ApplicationYear;
            dto.ApplicationId = area.ApplicationId;
            dto.ApplicationNo = area.ApplicationNo;
            dto.Region = area.Region;
            dto.Stratigraphic = area.Stratigraphic;
            dto.StratigraphicDelimitation = area.StratigraphicDelimitation;
            dto.LicenseReferenceForAdditionalAcreage = area.LicenseReferenceForAdditionalAcreage;
            dto.ApplicationDeliveredBy = area.ApplicationDeliveredBy;
            dto.FeePaidBy = area.FeePaidBy;

            // The dates are stored as text and parsed with the current culture; null or unparsable
            // text leaves the area's own value.
            if (DateTime.TryParse(area.ExpectedDateGranted, out var dGranted))
            {
                dto.ExpectedDateGranted = dGranted;
            }

            if (DateTime.TryParse(area.ExpectedDateValidTo, out var dValidTo))
            {
                dto.ExpectedDateValidTo = dValidTo;
            }
            
            // Appends, so any comment already on the new area stays before the stored one.
            dto.AppendComment(area.Comments);
            if (area.Participants != null)
            {
                foreach (var i in area.Participants)
                {
                    // Participants are rebuilt through AddParticipant from their fields, whereas
                    // LoadFromText adds the deserialised objects themselves.
                    dto.AddParticipant(i.CompanyName, i.OperatorPartner, i.SharePreferred, i.ShareLower,
                        i.ShareUpper);
                }
            }
            

            // Only the extension period and phases are copied; UseWorkProgramFromAnotherLicense
            // keeps its default of false.
            if (area.WorkProgram != null)
            {
                dto.WorkProgram.SetExtensionPeriod(area.WorkProgram.ExtensionPeriod);

                // Nothing catches errors in this method, so a null Phases list throws to the
                // caller.
                foreach (var i in area.WorkProgram.Phases)
                {
                    dto.WorkProgram.AddPhase(i);
                }
            }



            return dto;
        }
    }
}
