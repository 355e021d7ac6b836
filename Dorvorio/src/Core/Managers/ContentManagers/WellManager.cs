/*
 * Holds well data for the map. CSV text for exploration, development and other wells is handed to
 * one reader per category. Cores, core photos, casings and wellbore metadata come from cloud
 * content as JSON and reach the caller through callbacks. Cloud fetches take two steps: the
 * content record is requested by id, then each attached file with the expected name is downloaded
 * from its URL and deserialized. Lookups by wellbore name read from dictionaries held by the
 * instance. Icons and font sprites come from the scene's PrefabContainer, so that object must
 * exist before a WellManager is constructed.
 */
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.NPD.Wells;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.API.Content;
using Newtonsoft.Json.Converters;
using UnityEngine.SceneManagement;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class WellManager : IWellsManager
    {
        /// <summary>
        /// Readers for the three well categories; each Load...FromStream method creates its reader
        /// anew, so a second load of the same category replaces the earlier reader and whatever it
        /// had parsed.
        /// </summary>
        IWellInfoIo _explWellsIo;
        IWellInfoIo _devWellsIo;
        IWellInfoIo _otherWellsIo;
        IWellHistoryIo _wellHistoryIo;
        IWellCorePhotoIo _wellCorePhotoIo;
        IWellboreCoreIo _wellCoreIo;

        /// <summary>
        /// Keyed by wellbore name; GetWellHistory reads it with TryGetValue and yields an empty
        /// list for names that are not present.
        /// </summary>
        readonly Dictionary<string, IWellHistory> _dictWellHistory;
        /// <summary>
        /// Keyed by wellbore name; the Get...ForWell methods hand out a new list copied from the
        /// stored one, so callers can add or remove items without touching these dictionaries,
        /// though the items themselves are shared.
        /// </summary>
        readonly Dictionary<string, List<IWellboreCorePhoto>> _dictCorePhotos;
        readonly Dictionary<string, List<IWellboreCore>> _dictCores;
        readonly Dictionary<string, List<IWellMetadata>> _wellboreMetadata;

        /// <summary>
        /// Static, so one value is shared by every WellManager; each constructor call overwrites it
        /// with the icons found in the current scene, and WellSprite reads it.
        /// </summary>
        static WellSymbolsContainer _newWellIcons;

        public Action OnCorePhotosUpdated { get; set;  }
        public Action<Guid[]> OnWellDataLoaded { get; set; }

        /// <summary>
        /// Maps wellbore property names to display labels; its keys also form
        /// AvailableWellAttributes, so an entry added here becomes an available attribute name.
        /// </summary>
        public Dictionary<string, string> PrettierAttributes { get; } = new Dictionary<string, string>
        {
            { "WellboreName", "Wellbore name" }, { "WellName", "Well name" }, { "WellType", "Well type" },
            { "Purpose", "Purpose" }, { "Content", "Content" }, { "PlotSymbol", "Plot symbol" }, { "Status", "Status" },
            { "DrillingOperator", "Drilling operator" }, { "ProductionLicense", "Production license" },
            { "LicenseRound", "License round" }, { "EntryDate", "Entry date" }, { "CompletionDate", "Completion date" },
            { "Discovery", "Discovery" }, { "IsDiscoveryWellbore", "Is discovery wellbore" }, { "IsSubsea", "Is subsea" },
            { "IsMultilateral", "Is multilateral" }, { "Field", "Field" }, { "DrillingPermit", "Drilling permit" },
            { "MainArea", "Main area" }, { "DrillingFacility", "Drilling facility" },
            { "TypeOfDrillingFacility", "Drilling facility type" },
            { "IsDrillingFacilityMovable", "Is drilling facility movable" }, { "ProductionFacility", "Production facility" },
            { "Latitude", "Latitude" }, { "Longitude", "Longitude" }, { "UtmXEw", "Utm XEw" }, { "UtmYNs", "Utm YNs" },
            { "UtmZone", "Utm zone" }, { "GeodeticDatum", "Geodetic datum" }, { "SeismicLocation", "Seismic location" },
            { "KbElevation", "Kb elevation" }, { "WaterDepth", "Water depth" }, { "KickOffPoint", "Kick-off point" },
            { "TotalDepth", "Total depth" }, { "FinalVerticalDepth", "Final vertical depth" },
            { "MaxInclination", "Max inclination" }, { "BottomHoleTemperature", "Bottom hole temperature" },
            { "FormationAtHc1", "Formation at HC1" }, { "AgeOfFormationWithHc1", "Age of formation with HC1" },
            { "FormationAtHc2", "Formation at HC2" }, { "AgeOfFormationWithHc2", "Age of formation with HC2" },
            { "FormationAtHc3", "Formation at HC3" }, { "AgeOfFormationWithHc3", "Age of formation with HC3" },
            { "FormationAtTd", "Formation at TD" }, { "AgeAtTd", "Age at TD" },
            { "HasCasingAndLot", "Has casing and lot" }, { "HasCompletionLog", "Has completion log" },
            { "HasCorePhoto", "Has core photo" }, { "HasCores", "Has cores" }, { "HasCuttings", "Has cuttings" },
            { "HasDocumetationByLicense", "Has documetation by license" }, { "HasDrillStemTest", "Has drill stem test" },
            { "HasFormationTops", "Has formation tops" }, { "HasGeochemicalInfo", "Has geochemical info" },
            { "HasLogs", "Has logs" }, { "HasMud", "Has mud" }, { "HasNpdPaper", "Has Npd paper" },
            { "HasOilSample", "Has oil sample" }, { "HasOldWellDataSummarySheet", "Has old well data summary sheet" },
            { "HasPalySlide", "Has paly slide" }, { "HasWellboreHistory", "Has wellbore history" },
            { "EntryYear", "Entry year" }, { "CompletionYear", "Completion year" }, { "EntryDateGis", "Entry dateGis" },
            { "CompletionDateGis", "Completion date GIS" }, { "FactUrl", "Fact url" }, { "FactUrl2", "Fact url2" },
            { "MapUrl", "Map url" }, { "MapUrl2", "Map url2" }, { "DiskosUrl", "Diskos url" }, { "DiscUrl2", "Disc url2" },
            { "ProductionLicenseUrl", "Production licenseUrl" }, { "ProductionLicenseUrl2", "Production licenseUrl2" },
            { "IdWellbore", "Wellbore ID" }, { "ObjectId", "Object ID" }, { "Date_Uploaded", "Date uploaded" },
        };

        /// <summary>
        /// Field initializers run before the constructor body, so MakeFontSprites already needs a
        /// GameObject named PrefabContainer carrying a PrefabContainer component when a WellManager
        /// is created.
        /// </summary>
        readonly FontSprites _fontSprites = MakeFontSprites();

        public WellManager()
        {
            _dictWellHistory = new Dictionary<string, IWellHistory>();
            _dictCorePhotos = new Dictionary<string, List<IWellboreCorePhoto>>();
            _dictCores = new Dictionary<string, List<IWellboreCore>>();
            _wellboreMetadata = new Dictionary<string, List<IWellMetadata>>();

            // FindObjectOfType returns null when no active PrefabContainer is in the scene, and
            // this line then throws a NullReferenceException, aborting construction.
            _newWellIcons = GameObject.FindObjectOfType<PrefabContainer>().WellSymbolsContainer;
        }

        public void LoadExplorationWellsFromStream(string source)
        {
            _explWellsIo = new WellInfoIoNpdCsvExploration();
            // The method takes the whole CSV text rather than a path; the string is encoded as
            // UTF-8 into a MemoryStream so the reader can consume it like a file.
            var stream = new System.IO.StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source)));
            _explWellsIo.Load(stream);
        }

        public void LoadDevelopmentWellsFromStream(string source)
        {
            // Same path as the exploration loader, using the development-well CSV reader.
            _devWellsIo = new WellInfoIoDevelopmentCsv();
            var stream = new System.IO.StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source)));
            _devWellsIo.Load(stream);
        }

        public void LoadOtherWellsFromStream(string source)
        {
            // Same path again, using the reader for other wells.
            _otherWellsIo = new WellInfoIoOtherCsv();
            var stream = new System.IO.StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source)));
            _otherWellsIo.Load(stream);
        }

        /// <summary>
        /// Deserializes into the concrete Core type and upcasts each element. Malformed JSON is
        /// logged and gives an empty list. A JSON literal null ends up there too, because Cast
        /// throws on the null result inside the try.
        /// </summary>
        List<IWellboreCore> GetCoresFromJson(string source)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<Dorvorio.Pres.MapObjects.WellboreData.Core>>(source)
                    .Cast<IWellboreCore>().ToList();
            }
            catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log("Loading Cores from Json failed with error message: " + e.Message + ".", false);
                return new List<IWellboreCore>(); ;
            }
        }

        /// <summary>
        /// Same pattern as GetCoresFromJson, for core photo records.
        /// </summary>
        List<IWellboreCorePhoto> LoadCorePhotoFromJson(string source)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<WellboreCorePhoto>>(source)
                    .Cast<IWellboreCorePhoto>().ToList();
            }
            catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log("Loading Core Photos from Json failed with error message: " + e.Message + ".", false);
                return new List<IWellboreCorePhoto>();
            }
        }

        /// <summary>
        /// Same pattern again, for casing and leak-off records.
        /// </summary>
        List<IWellboreCasingAndLot> GetCasingsFromJson(string source)
        {
            try
            {
               return JsonConvert.DeserializeObject<List<WellboreCasingAndLot>>(source)
                .Cast<IWellboreCasingAndLot>().ToList();

            } catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log("Loading CaingAndLot from Json failed with error message: " + e.Message + ".", false);
                return new List<IWellboreCasingAndLot>(); ;
            }
        }

        /// <summary>
        /// Returns a fresh copy of the stored list, or null when the name is unknown.
        /// GetCorePhotosForWell and GetWellboreMetadataForWell return an empty list in that case,
        /// so callers of this method must check for null.
        /// </summary>
        public List<IWellboreCore> GetCoreForWell(string wellboreName)
        {
            if (_dictCores.ContainsKey(wellboreName))
                return _dictCores.Where(x => x.Key == wellboreName).Select(x => x.Value).First().ToList();

            return null;
        }

        public List<IWellboreCorePhoto> GetCorePhotosForWell(string wellboreName)
        {
            if (_dictCorePhotos.ContainsKey(wellboreName))
                return _dictCorePhotos.Where(x => x.Key == wellboreName).Select(x => x.Value).First().ToList();
          
            return new List<IWellboreCorePhoto>();
        }

        /// <summary>
        /// onLoaded runs only on full success. A failed request, an unsuccessful model or a missing
        /// cores.json ends without any callback. If several attached files match, onLoaded fires
        /// once per match.
        /// </summary>
        public void GetCoresFromCloud(Guid id, Action<List<IWellboreCore>> onLoaded)
        {
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    if (model.success)
                    {
                        foreach (var file in model.result.files)
                        {
                            // Only the file name is lowered, so "Cores.JSON" matches, but a name
                            // with a prefix, folder or suffix does not.
                            if (file.fileName.ToLower().Equals("cores.json"))
                            {
                                // The parsed list reaches onLoaded from inside this nested
                                // callback, not as a return value of GetCoresFromCloud.
                                SessionManager.Instance.WebClient.GetContentFromUrl(file.url, (req2, res2) =>
                                {
                                    if (res2 != null && res2.IsSuccess)
                                    {
                                        var list = GetCoresFromJson(res2.DataAsText);
                                        onLoaded?.Invoke(list);
                                    }
                                });
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same two-step fetch as GetCoresFromCloud, matching corephotos.json and parsing with
        /// LoadCorePhotoFromJson.
        /// </summary>
        public void GetCorePhotosFromCloud(Guid id, Action<List<IWellboreCorePhoto>> onLoaded)
        {
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    if (model.success)
                    {
                        foreach (var file in model.result.files)
                        {
                            if (file.fileName.ToLower().Equals("corephotos.json"))
                            {
                                SessionManager.Instance.WebClient.GetContentFromUrl(file.url, (req2, res2) =>
                                {
                                    if (res2 != null && res2.IsSuccess)
                                    {
                                        var list = LoadCorePhotoFromJson(res2.DataAsText);
                                        onLoaded?.Invoke(list);
                                    }
                                    
                                });
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same two-step fetch again, matching casingsandlots.json and parsing with
        /// GetCasingsFromJson.
        /// </summary>
        public void GetCasingsFromCloud(Guid id, Action<List<IWellboreCasingAndLot>> onLoaded)
        {
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    if (model.success)
                    {
                        foreach (var file in model.result.files)
                        {
                            if (file.fileName.ToLower().Equals("casingsandlots.json"))
                            {
                                SessionManager.Instance.WebClient.GetContentFromUrl(file.url, (req2, res2) =>
                                {
                                    if (res2 != null && res2.IsSuccess)
                                    {
                                        var list = GetCasingsFromJson(res2.DataAsText);
                                        onLoaded?.Invoke(list);
                                    }

                                });
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Public counterpart of the private JSON parsers: parse errors are logged and produce an
        /// empty list instead of an exception.
        /// </summary>
        public List<IWellMetadata> GetWellboreMetadataFromJson(string source)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<WellMetadata>>(source)
                    .Cast<IWellMetadata>().ToList();
            }
            catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log("Loading Metadata from Json failed with error message: " + e.Message + ".", false);
                return new List<IWellMetadata>(); ;
            }
        }

        /// <summary>
        /// Unknown names give an empty list rather than null.
        /// </summary>
        public List<IWellMetadata> GetWellboreMetadataForWell(string wellboreName)
        {
            if (_wellboreMetadata.ContainsKey(wellboreName))
                return _wellboreMetadata.Where(x => x.Key == wellboreName).Select(x => x.Value).First().ToList();

            return new List<IWellMetadata>();
        }

        /// <summary>
        /// This loader searches instead of reading a single content record, and it reports failure
        /// through onFailed. onLoaded is invoked without a null check, so callers must supply it.
        /// </summary>
        public void GetWellMetadataFromCloud(Guid id, Action<List<WellMetadata>> onLoaded, Action onFailed)
        {
            // Both conditions are joined with "and": an item must have ContentType WellboreData
            // and reference the given id, so only metadata tied to that content is returned.
            var filter = new SearchFilterDto(new QueryParameterDto ("and", "ContentType", "=", "WellboreData" ),
                 new QueryParameterDto("and", "ReferenceContentId", "=", id ) );

            SessionManager.Instance.WebClient.Search(filter, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);

                    if (model.success)
                    {
                        // The result is first parsed as a bare array only to test for emptiness.
                        // An empty array counts as failure; a non-empty one is parsed again below
                        // into WellMetadata items.
                        if (JsonConvert.DeserializeObject<object[]>(model.result.ToString()).Length == 0)
                        {
                            Debug.Log("GetWellMetadataFromCloud: data-array is empty");
                            onFailed?.Invoke();
                            return;
                        } 
                        var list = JsonConvert.DeserializeObject<List<WellMetadata>>(model.result.ToString());
                        onLoaded.Invoke(list);
                    }
                    else
                    {
                        Debug.LogError("model not success?");
                        onFailed?.Invoke();
                    }
                } else
                {
                    Debug.LogError(response.FormatMessage());
                    onFailed?.Invoke();
                }
            });
            
        }

        /// <summary>
        /// Built from the dictionary keys on every access, so each read allocates a new array.
        /// </summary>
        public string[] AvailableWellAttributes => PrettierAttributes.Keys.ToArray();

        /// <summary>
        /// Flattens each history section into one array with the title first, then its paragraphs.
        /// A section "Drilling" with two paragraphs becomes the three-element array ["Drilling",
        /// p1, p2].
        /// </summary>
        public List<string[]> GetWellHistory(string wellboreName)
        {
            var firstStepResults = new List<string[]>();
            if (_dictWellHistory.TryGetValue(wellboreName, out var fs))
            {
                foreach (var section in fs.Sections)
                {
                    var paragraphs = section.Paragraphs;
                    // In order to store it along the section's Title while mantaining the original format (i.e. a list of string arrays )
                    // we store it in a temporary array
                    var tempString = new string[paragraphs.Length + 1];
                    tempString[0] = section.Title;
                    for (var i = 1; i < tempString.Length; i++)
                        tempString[i] = paragraphs[i - 1];
                    firstStepResults.Add(tempString);
                }
            }
            return firstStepResults;
        }

        // This extracts the relevant Sprite from the Container
        public Sprite WellSprite(int symbolId)
        {
                // Takes the first symbol whose Id equals symbolId. On a miss, the id is logged and
                // the container's Fallback sprite is returned instead.
                var wellSymbol = _newWellIcons.NewSymbols.FirstOrDefault(s => s.Id == symbolId);
                if (wellSymbol != null)
                {
                    return wellSymbol.Symbol;
                }

                Debug.Log($"WellSprite: returning fallback: {symbolId }");

            return _newWellIcons.Fallback;
        }

        /// <summary>
        /// Runs from a field initializer during construction. GameObject.Find looks the container
        /// up by object name, while the constructor looks up a PrefabContainer by component type,
        /// so both lookups must succeed.
        /// </summary>
        static FontSprites MakeFontSprites()
        {
            var fontContainer = GameObject.Find("PrefabContainer").GetComponent<PrefabContainer>().FontContainer;
            return new FontSprites(fontContainer.vGeoWlbFont, 100f);
        }

        /// <summary>
        /// If the name contains an uppercase T anywhere, it is split on whitespace, the last token
        /// is dropped and the rest are joined with no separator. "34/10-A-1 T2" becomes
        /// "34/10-A-1", "A B T2" becomes "AB", and "TEST" becomes an empty string. Names without a
        /// T come back unchanged.
        /// </summary>
        string CleanTechnicalWellName(string wellName)
        {
            var workBuffer = wellName;
            if (workBuffer.Contains("T"))
            {
                var wellNameSplit = workBuffer.Split().ToList();

                wellNameSplit.RemoveAt(wellNameSplit.Count - 1);
                workBuffer = string.Concat(wellNameSplit.ToArray());
            }

            return workBuffer;
        }
    }
}
