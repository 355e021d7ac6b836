/*
 * Builds INpdProspect instances from two JSON layouts: GeoJSON Feature text whose properties carry
 * the prospect fields, and flat raw documents read through ProspectRawCosmosDto. LoadAll and
 * LoadFromFile only read text and pass it to LoadFromText. LoadFromText converts each property
 * with the lenient Utils parsers and maps numeric codes through the private Parse helpers.
 * LoadFromRawDataCosmos takes typed values from the DTO and needs only enum and Guid conversion.
 */
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.NPD.Applications;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class NpdProspectIoJsonNet : INpdProspectIo
    {
        /// <summary>
        /// Reads every file directly in the source folder, without subfolders, in the order
        /// Directory.GetFiles returns them. A file that fails to parse throws out of the loop, so
        /// no partial list is returned.
        /// </summary>
        public IList<INpdProspect> LoadAll(string source)
        {
            var result = new List<INpdProspect>();
            var paths = Directory.GetFiles(source);
            foreach (var path in paths)
            {
                var prospect = LoadFromFile(path);
                result.Add(prospect);
            }
            
            return result;
        }

        public INpdProspect LoadFromFile(string source)
        {
            // Reads the whole file as one string; I/O errors propagate to the caller.
            var jsonText = File.ReadAllText(source);
            
            return LoadFromText(jsonText);
        }

        /// <summary>
        /// Expects a Feature whose geometry is a Polygon; any other geometry fails the cast. Keys
        /// read with the indexer must be present or a KeyNotFoundException is raised. Name,
        /// ProspectName, ObjectId, ContentId, Type, ProspectType and BelongsToLicence are optional.
        /// Every exception is written to the console and rethrown.
        /// </summary>
        public INpdProspect LoadFromText(string jsonString)
        {
            INpdProspect prospect = null;
            try
            {
                // Only logs text that lacks a properties section; parsing still continues and may
                // fail further down.
                if (!jsonString.Contains("properties"))
                {
                    Console.WriteLine(jsonString);
                }
                
                var jsonObject = JsonConvert.DeserializeObject<Feature>(jsonString);
                var pol = (Polygon) jsonObject.Geometry;
                var props = jsonObject.Properties;

                // Name wins over ProspectName; when neither is present the prospect is called
                // "N/A".
                var name = "N/A";
                if (props.ContainsKey("Name"))
                {
                    name = Utils.TryParseString(props["Name"]);
                }

                else if (props.ContainsKey("ProspectName"))
                {
                    name = Utils.TryParseString(props["ProspectName"]);
                }

                // The fallback id is drawn from 1500 to 14999 inclusive, because Next excludes its
                // upper bound. It only matters when no usable ContentId is found.
                var objId = new Random().Next(1500,15000);
                if (props.ContainsKey("ObjectId"))
                {
                    objId = Utils.ParseInt(props["ObjectId"].ToString());
                }

                var contentId = Guid.Empty;
                if (props.ContainsKey("ContentId"))
                {
                    // TryParse leaves Guid.Empty on malformed text, so a bad id is treated the
                    // same as a missing one.
                    Guid.TryParse(props["ContentId"].ToString(), out contentId);
                }

                // Type takes priority over ProspectType. With neither key, or with non-numeric
                // text, the code stays 0 and maps to Discovery. Example: "2" gives Lead and "5"
                // gives NotSet.
                var type = 0;
                if (props.ContainsKey("Type"))
                {
                    type = Utils.ParseInt(Utils.TryParseString(props["Type"]));
                }
                else if (props.ContainsKey("ProspectType"))
                {
                    type = Utils.ParseInt(Utils.TryParseString(props["ProspectType"]));
                }

                var prospectType = ParseProspectType(type);
                // Case is required; its code maps 0 to Oil, 1 to Gas, 2 to OilAndGas and anything
                // else to NotSet.
                var hcCase = ParseHcCase(Utils.ParseInt(Utils.TryParseString(props["Case"])));
                var play = Utils.TryParseString(props["Play"]);

                // A valid ContentId selects the constructor that also takes the play; otherwise
                // the objId constructor is used and Play is not passed in.
                if (contentId != Guid.Empty)
                {
                    prospect = new NpdProspect(name, contentId, prospectType, hcCase, play, pol);
                }
                else
                {
                    prospect = new NpdProspect(name, objId, prospectType, hcCase, pol);
                }
                
                prospect.Block = Utils.TryParseString(props["Block"]);
                prospect.ReportedByCompany = Utils.TryParseString(props["ReportedByCompany"]);
                prospect.ReferenceDocument = Utils.TryParseString(props["ReferenceDocument"]);
                // These keys must exist and hold non-null values, because ToString is called on
                // them directly. Unparseable text gives 0 for ints and NaN for doubles.
                prospect.AssessmentYear = Utils.ParseInt(props["AssessmentYear"].ToString());
                prospect.CaseNumber = Utils.ParseInt(props["CaseNumber"].ToString());
                prospect.StructuralElement = Utils.TryParseString(props["StructuralElement"]);
                prospect.TypeOfTrap = Utils.TryParseString(props["TypeOfTrap"]);
                prospect.WaterDepthMeterMsl = Utils.ParseDouble(props["WaterDepthMeterMsl"].ToString());
                // Code 1 maps to three-dimensional; every other value, 0 included, maps to
                // two-dimensional.
                var dataBase = Utils.ParseInt((props["SeismicDatabase"].ToString()));
                prospect.SeismicDatabase = ParseSeismicDb(dataBase);

                // Each nested block starts as a default object and is replaced only when the
                // property text is non-empty. A nested JSON object and an embedded JSON string
                // both reach DeserializeObject as JSON text through ToString. A null value keeps
                // the default.
                prospect.InPlaceResources = new Resources();
                var ipResource = Utils.TryParseString(props["InPlaceResources"]);
                if (!ipResource.Equals(""))
                {
                    var ipResources = JsonConvert.DeserializeObject<Resources>(ipResource);
                    prospect.InPlaceResources = ipResources;
                }

                prospect.RecoverableResources = new Resources();
                var raResource = Utils.TryParseString(props["RecoverableResources"]);
                if (!raResource.Equals(""))
                {
                    var raResources = JsonConvert.DeserializeObject<Resources>(raResource);
                    prospect.RecoverableResources = raResources;
                }

                prospect.Reservoir = new ReservoirInfo();
                var res = Utils.TryParseString(props["Reservoir"]);
                if (!res.Equals(""))
                {
                    var resRes = JsonConvert.DeserializeObject<ReservoirInfo>(res);
                    prospect.Reservoir = resRes;
                }

                prospect.Probability = new Probability();
                var probability = Utils.TryParseString(props["Probability"]);
                if (!probability.Equals(""))
                {
                    var probRes = JsonConvert.DeserializeObject<Probability>(probability);
                    prospect.Probability = probRes;
                }

                prospect.Parameters = new ProspectParameters();
                var par = Utils.TryParseString(props["Parameters"]);
                if (!par.Equals(""))
                {
                    var parRes = JsonConvert.DeserializeObject<ProspectParameters>(par);
                    prospect.Parameters = parRes;
                }

                // The null-conditional call turns a null value into a null string, which the
                // one-argument ParseDouble maps to NaN; the key itself is still required.
                prospect.TemperatureTopRes = Utils.ParseDouble(props["TemperatureTopRes"]?.ToString());
                prospect.PressureTopRes = Utils.ParseDouble(props["PressureTopRes"]?.ToString());
                prospect.CutoffCriteria1 = Utils.TryParseString(props["CutoffCriteria1"]);
                prospect.CutoffCriteria2 = Utils.TryParseString(props["CutoffCriteria2"]);
                prospect.CutoffCriteria3 = Utils.TryParseString(props["CutoffCriteria3"]);
                prospect.AppendComment(Utils.TryParseString(props["Comments"]));
                prospect.Source = Utils.TryParseString(props["Source"]);
                prospect.Evaluation = Utils.TryParseString(props["Evaluation"]);
                prospect.Result = Utils.TryParseString(props["Result"]);
                prospect.MainRisk = Utils.TryParseString(props["MainRisk"]);
                
                var licence = "Not Set";
                // Read with TryGetValue, so a missing licence defaults to "Not Set"; a present
                // null value becomes an empty string.
                if (jsonObject.Properties.TryGetValue("BelongsToLicence", out object licObj))
                {
                    licence = Utils.TryParseString(licObj);
                }

                prospect.BelongsToLicence = licence;
            }
            catch (KeyNotFoundException exc)
            {
                // Both handlers only log the message; throw; then rethrows the original exception
                // with its stack trace, and nothing is returned.
                Console.WriteLine(exc.Message);
                throw;
            }

            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return prospect;
        }

        /// <summary>
        /// Converts one raw document in a single pass. The literal JSON null gives a null DTO and a
        /// null result. A missing or malformed ReferenceContentId makes Guid.Parse throw.
        /// </summary>
        public INpdProspect LoadFromRawDataCosmos(string text)
        {
            var dto = JsonConvert.DeserializeObject<ProspectRawCosmosDto>(text);
            
            if (dto == null)
            {
                return null;
            }

            var name = dto.Name;
            var refContentId = Guid.Parse(dto.ReferenceContentId);
            // TryParse accepts member names or numeric text. On failure the out value is the
            // enum's zero value, and the returned flag is ignored.
            Enum.TryParse(dto.ProspectType, out ProspectType prospectType);
            Enum.TryParse(dto.Case, out HydrocarbonCase hcCase);

            // The nested resource, reservoir, probability and parameter objects are taken from the
            // DTO as they are, so they are null when absent from the document.
            var prospect = new NpdProspect(name, refContentId, prospectType, hcCase, dto.Play, dto.Geometry)
            {
                Block = dto.Block,
                ReportedByCompany = dto.ReportedByCompany,
                ReferenceDocument = dto.ReferenceDocument,
                AssessmentYear = dto.AssessmentYear,
                CaseNumber = dto.CaseNumber,
                StructuralElement = dto.StructuralElement,
                WaterDepthMeterMsl = dto.WaterDepthMeterMsl,
                SeismicDatabase = ParseSeismicDb(dto.SeismicDatabase),
                TypeOfTrap = dto.TypeOfTrap,
                InPlaceResources = dto.InPlaceResources,
                RecoverableResources = dto.RecoverableResources,
                Reservoir = dto.Reservoir,
                Parameters = dto.Parameters,
                Probability = dto.Probability,
                TemperatureTopRes = dto.TemperatureTopRes,
                PressureTopRes = dto.PressureTopRes,
                CutoffCriteria1 = dto.CutoffCriteria1,
                CutoffCriteria2 = dto.CutoffCriteria2,
                CutoffCriteria3 = dto.CutoffCriteria3
            };


            prospect.AppendComment(dto.Comments);
            prospect.Source = dto.Source;
            prospect.Evaluation = dto.Evaluation;
            prospect.Result = dto.Result;
            prospect.MainRisk = dto.MainRisk;
            prospect.BelongsToLicence = dto.BelongsToLicence;
            return prospect;
        }

        public void Export(string path, bool singleFile, IList<INpdProspect> prospects)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Drops every '/' and '?'; for example "a/b?" becomes "ab".
        /// </summary>
        private static string CleanedName(string name)
        {
            var cleaned = name;
            if (name.Contains("/"))
            {
                cleaned = name.Replace("/", "");
            }

            if (name.Contains("?"))
            {
                cleaned = cleaned.Replace("?", "");
            }

            return cleaned;
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to Discovery, Prospect and Lead; any other code maps to NotSet.
        /// </summary>
        private static ProspectType ParseProspectType(int prospectType)
        {
            switch (prospectType)
            {
                case 0:
                    return ProspectType.Discovery;
                case 1:
                    return ProspectType.Prospect;
                case 2:
                    return ProspectType.Lead;
                default:
                    return ProspectType.NotSet;
            }
        }

        private static HydrocarbonCase ParseHcCase(int hcType)
        {
            switch (hcType)
            {
                case 0:
                    return HydrocarbonCase.Oil;
                case 1:
                    return HydrocarbonCase.Gas;
                case 2:
                    return HydrocarbonCase.OilAndGas;
                default:
                    return HydrocarbonCase.NotSet;
            }
        }

        private static SeismicDatabase ParseSeismicDb(int type)
        {
            switch (type)
            {
                case 0:
                    return SeismicDatabase.TwoDimensional;
                case 1:
                    return SeismicDatabase.ThreeDimensional;
                default:
                    return SeismicDatabase.TwoDimensional;
            }
        }
    }
}
