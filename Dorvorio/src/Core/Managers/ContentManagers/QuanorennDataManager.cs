/*
 * Fetches Quanorenn licence, field and property data through the session's web client and answers
 * lookups against it. Construction starts the licence load and the field id load. Their callbacks
 * fill a name-keyed licence dictionary and a list of field content ids, which the HasData
 * overloads and GetLicenceData read. Until the matching response has been processed, those checks
 * report false or the getter throws. Caller-supplied licence names are normalised by
 * GetFixedLicenceName before lookup, while stored keys are taken as the documents give them.
 * Per-field details and the properties document are fetched on demand and handed back only through
 * the caller's callback, together with a success flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Licence;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.JALLATOR;
using Dorvorio.Models.API.Content;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Holds Quanorenn licence and field reference data fetched at construction; the Has* checks
    /// return false until the asynchronous loads complete.
    /// </summary>
    public class QuanorennDataManager
    {
        /// <summary>
        /// JSON key inside each licence document's Values that names the licence; LoadLicenceData
        /// uses its value as the dictionary key.
        /// </summary>
        private const string _licenceNameKey = "Licence";
        private const string _fieldNameKey = "Licence";

        /// Key <see cref="Strings.Licence"/>
        /// Value is specific data for that licence
        private readonly Dictionary<string, Dictionary<string, object>> _licenceData = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Raw field documents, replaced on each successful call to the parameterless
        /// LoadFieldData.
        /// </summary>
        private List<Dictionary<string, object>> _fieldData = new List<Dictionary<string, object>>();
        /// <summary>
        /// Content ids of fields and discoveries that have Quanorenn data. Each successful
        /// LoadAvailableFields response replaces it, and HasData compares it against ContentId.
        /// </summary>
        private List<Guid> _fields;
        

        /// <summary>
        /// Becomes true once at least one licence document is stored; an empty successful response
        /// leaves it false.
        /// </summary>
        public bool HasLicenceData => _licenceData.Count > 0;
        public bool HasFieldData => _fields.HasContent();
        
        /// <summary>
        /// Raised after the licence dictionary is refilled, and not raised when the request fails.
        /// </summary>
        public Action OnLicenceDataLoaded;
        public Action OnFieldDataLoaded;

        /// <summary>
        /// Both requests are started here without waiting, and their results arrive through
        /// callbacks. Callers should check HasLicenceData or HasFieldData, or use
        /// OnLicenceDataLoaded, before relying on lookups.
        /// </summary>
        public QuanorennDataManager()
        {
            LoadLicenceData();
            LoadAvailableFields();
        }
        
        
        /// <summary>
        /// The callback receives the properties and whether they were obtained. Each path through
        /// the response handler invokes it once: success, parse error and failed request.
        /// </summary>
        public void GetJallatorProperties(Action<JallatorProperties, bool> onLoaded)
        {
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType("JallatorProperties", (HTTPRequest req, HTTPResponse res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    try
                    {
                        var obj = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                        // Parsing takes three passes: first the wrapper, then its result as an
                        // object array, then element 0 as the properties. An empty array throws on
                        // index 0, and the catch below reports that as (null, false).
                        var props = JsonConvert.DeserializeObject<JallatorProperties>(JsonConvert.DeserializeObject<object[]>(obj.result.ToString())[0].ToString());

                        onLoaded?.Invoke(props, props != null);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"GetJallatorProperties failed parsing: {e}");
                        onLoaded?.Invoke(null, false);
                    }
                }
                else
                {
                    Debug.LogError($"GetJallatorProperties failed: {res.FormatMessage()}");
                    onLoaded?.Invoke(null, false);
                }
            });
        }

        /// Loads all QuanorennDocument defined as licence data
        public void LoadLicenceData()
        {
            // The conditions are joined with "and", so a document matches only when its content
            // type is licence data and its type is the BD book licence data.
            var filter = new SearchFilterDto(new[]
            {
                new QueryParameterDto(queryOp: "and", key: "ContentType", compareOp: "=", value: "LicenceData"),
                new QueryParameterDto(queryOp: "and", key: "Type", compareOp: "=", value: "BD Book licence data"),
            });

            SessionManager.Instance.WebClient.Search(filter, (request, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var duplicateLicenceNames = new List<string>();
                    // Cleared only after a successful response, so a failed reload keeps the
                    // previous data.
                    _licenceData.Clear();
                    
                    var dataModal = JsonConvert.DeserializeObject<RootObject>(res.DataAsText);
                    foreach (var data in dataModal.Result)
                    {
                        // Values is read twice: whole as a dictionary to store, and through
                        // LicenceValues to pull out just the licence name used as the key.
                        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(data.Values.ToString());

                        var licenceName = JsonConvert.DeserializeObject<LicenceValues>(data.Values.ToString()).Licence;
                        // The first document per name wins, and later ones are skipped and
                        // collected. For example, documents named PL001, PL001 and PL002 store two
                        // entries and log one duplicate.
                        if (_licenceData.ContainsKey(licenceName))
                        {
                            duplicateLicenceNames.Add(licenceName);
                            continue;
                        }

                        _licenceData.Add(licenceName, values);
                    }

                    if (duplicateLicenceNames.HasContent())
                    {
                        Debug.LogWarning($"QuanorennDataManager.LoadLicenceData had {duplicateLicenceNames.Count} duplicates:\n{String.Join("\n", duplicateLicenceNames)}");
                    }
                    
                    OnLicenceDataLoaded?.Invoke();
                }
                else
                {
                    Debug.LogError($"Quanorenn licence data parsing failed. {res.FormatMessage()}");
                } 
            });
        }

        private void LoadAvailableFields()
        {
            // Uses the same content type and source as the field searches below, but is sent
            // through Filter. The result is read as a list of Guids rather than full documents.
            var filterParams = new[]
            {
                new QueryParameterDto(queryOp: "and", key: "ContentType", compareOp: "=", value: "FieldData"),
                new QueryParameterDto(queryOp: "and", key: "Source", compareOp: "=", value: "Quanorenn E&P Consulting"),
            };
            
            SessionManager.Instance.WebClient.Filter(filterParams, (req, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    var strRes = res.GetDataModelResultToJsonString();
                    // Replaces the whole list; a failed response leaves the previous list in
                    // place.
                    _fields = JsonConvert.DeserializeObject<List<Guid>>(strRes);
                }
                else
                {
                    Debug.LogError($"LoadAvailableFields failed. {res.FormatMessage()}");
                }
            });
        }

        /// <summary>
        /// Loads Quanorenn data for a <see cref="Field"/> or <see cref="Discovery"/>.
        /// Use <see cref="HasData(Field)"/> and <see cref="HasData(Discovery)"/> to check if we have data case the data is missing.
        /// </summary>
        /// <param name="fieldOrDisc"></param>
        /// <param name="onFinished">Parsed data and successful or not</param>
        public void LoadFieldData(MapObject fieldOrDisc, Action<QuanorenFieldModel[], bool> onFinished)
        {
            // Checked before any request, so an unsupported type throws synchronously to the
            // caller and the callback is never invoked.
            if (fieldOrDisc.DataType != DataType.Field && fieldOrDisc.DataType != DataType.Discovery)
            {
                throw new NotSupportedException($"QuanorenFieldDataModal only supports fields and discoveries. Entered '{fieldOrDisc.DataType.Name()}'");
            }

            // Adds the object's ContentId so that only documents referencing this field or
            // discovery are returned.
            var filter = new SearchFilterDto(new[]
            {
                new QueryParameterDto(queryOp: "and", key: "ContentType", compareOp: "=", value: "FieldData"),
                new QueryParameterDto(queryOp: "and", key: "Source", compareOp: "=", value: "Quanorenn E&P Consulting"),
                new QueryParameterDto(queryOp: "and", key: "ReferenceContentId", compareOp: "=", value: fieldOrDisc.ContentId),
            });

            SessionManager.Instance.WebClient.Search(filter, (req, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        // Each result item becomes a string-keyed dictionary. An item without a
                        // Type key makes the indexers below throw, and that is reported as a parse
                        // failure.
                        var resultList = res.GetDataModelResultAsJsonObjectArray().Select(d => JsonConvert.DeserializeObject<Dictionary<string, object>>(d.ToString())).ToArray();

                        var licencedId = "JALLATOR Licensees";
                        // The licensees item is kept apart because its Values hold the ownership
                        // list; every other item goes to ParseModel. If several items have that
                        // type, only the first is used.
                        var jallatorLicencees = resultList.FirstOrDefault(e => e["Type"].ToString() == licencedId)?["Values"];
                        var hasJallatorLicencees = jallatorLicencees != null;

                        var models = QuanorenFieldModel.ParseModel(resultList.Where(e => e["Type"].ToString() != licencedId).ToArray(), fieldOrDisc.Name);
                        
                        if (hasJallatorLicencees)
                        {
                            // The same array instance is assigned to every model, so a change made
                            // through one model is seen by all of them.
                            var licencees = JsonConvert.DeserializeObject<JallatorOwnership[]>(jallatorLicencees.ToString());

                            foreach (var model in models)
                            {
                                model.Licencees = licencees;
                            }
                        }

                        onFinished?.Invoke(models, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"LoadFieldData failed parsing. {e}");
                        onFinished?.Invoke(null, false);
                    }
                }
                else
                {
                    Debug.LogError($"LoadFieldData failed. {res.FormatMessage()}");
                    onFinished?.Invoke(null, false);
                }
            });
        }

        /// Loads all QuanorennDocument defined as field data
        public void LoadFieldData()
        {
            // Runs the same search as the per-object overload but without the reference filter, so
            // every Quanorenn field document is fetched.
            var filter = new SearchFilterDto(new[]
            {
                new QueryParameterDto(queryOp: "and", key: "ContentType", compareOp: "=", value: "FieldData"),
                new QueryParameterDto(queryOp: "and", key: "Source", compareOp: "=", value: "Quanorenn E&P Consulting"),
            });

            SessionManager.Instance.WebClient.Search(filter, (request, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    // Cleared only after a successful response. On failure the old list stays and
                    // OnFieldDataLoaded is not raised.
                    _fieldData.Clear();

                    var arr = res.GetDataModelResultAsJsonObjectArray();
                    foreach (var d in arr)
                    {
                        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(d.ToString());
                        _fieldData.Add(values);
                    }
                    
                    OnFieldDataLoaded?.Invoke();
                }
                else
                {
                    Debug.LogError($"Quanorenn field data parsing failed. {res.FormatMessage()}");
                } 
            });
        }

        /// Get Quanorenn data for a PL or BAA.
        /// Use <see cref="HasData(Licence)"/> and <see cref="HasData"/> first to check if there is data for the given licence/baa 
        public QuanorennLicenceModel GetLicenceData(DataType dataType, string dataName, Guid contentId)
        {
            // Licence names are normalised before lookup, while other types such as BAAs use the
            // name as given. For example, dataName "057 B" with DataType.Licence looks up
            // "PL057B", but ParseModel still receives "057 B".
            var name = dataName;
            if (dataType == DataType.Licence)
            {
                name = GetFixedLicenceName(dataName);
            }

            if (_licenceData.TryGetValue(name, out var data))
            {
                return QuanorennLicenceModel.ParseModel(data, dataName, contentId);
            }
            // Missing data is signalled by an exception, so callers check HaLicencesData or
            // HasBaaData first.
            throw new NullReferenceException("Can't find Quanorenn data for licence/baa: " + dataName);
        }

        /// Checks if there is Quanorenn data for <paramref name="licence"/> (depends on finished read of quanorenn documents).
        public bool HasData(Licence licence) => HaLicencesData(licence.Name);
        
        /// <summary>
        /// Returns false before any licence data has loaded. Otherwise it checks the normalised
        /// name, so "PL 057" and "057" both match a stored "PL057".
        /// </summary>
        public bool HaLicencesData(string licenceName)
        {
            if (HasLicenceData == false) return false;

            var name = GetFixedLicenceName(licenceName);
            var result = _licenceData.ContainsKey(name);
            
            return result;
        }

        /// Checks if there is Quanorenn data for <paramref name="baa"/> (depends on finished read of quanorenn documents)
        public bool HasData(Baa baa) => HasBaaData(baa.Name);
        /// <summary>
        /// Unlike licences, the BAA name is looked up exactly as given, spaces included.
        /// </summary>
        public bool HasBaaData(string baaName)
        {
            if (HasLicenceData == false) return false;

            var result = _licenceData.ContainsKey(baaName);
            return result;
        }

        
        /// <summary>
        /// Field and discovery checks use the content ids from LoadAvailableFields, not the licence
        /// dictionary.
        /// </summary>
        public bool HasData(Field field) => HasFieldData && _fields.Contains(field.ContentId);
        public bool HasData(Discovery disc) => HasFieldData && _fields.Contains(disc.ContentId);

        /// Checks if there is Quanorenn data for <paramref name="mapObject"/> (depends on finished read of quanorenn documents)
        /// Will always return true for <see cref="Prospect"/>. Use the Infopanel for data on prospects
        public bool HasData(MapObject mapObject)
        {
            // Dispatches on the runtime type in this order. A Prospect always counts as having
            // data, and any other map object type returns false.
            if (mapObject is Licence licence) return HasData(licence);
            if (mapObject is Baa baa) return HasData(baa);
            if (mapObject is Field field) return HasData(field);
            if (mapObject is Discovery disc) return HasData(disc);
            if (mapObject is Prospect) return true;

            return false;
        }

        private string GetFixedLicenceName(string licenceName)
        {
            // Removes every space, then adds a PL prefix when it is missing. For example, "PL 1 2"
            // becomes "PL12" and "123" becomes "PL123".
            var data = licenceName.Split(' ', StringSplitOptions.None);
            licenceName = String.Join(string.Empty, data);
            
            if (!licenceName.StartsWith("PL"))
            {
                return "PL" + licenceName;
            }

            return licenceName;
        }

        /// <summary>
        /// Minimal view of a licence document's Values, used only to read the name stored under
        /// _licenceNameKey.
        /// </summary>
        internal class LicenceValues
        {
            [JsonProperty(_licenceNameKey)] public string Licence { get; set; }
        }
    }


    /// <summary>
    /// Shape of the properties document read by GetJallatorProperties. JsonProperty attributes map
    /// the JSON keys that differ from the field names; fields without an attribute bind by their
    /// own names.
    /// </summary>
    public class JallatorProperties
    {
        [JsonProperty("MacroAssumptions")] public MacroAssumptions MacroAssumptionsData;
        [JsonProperty("BdBookUrl")] public string LicenceBdBookUrl;
        public string ContactEmail;
        public string ModalDisclaimer;
        public string WebsiteUrl;

        public class MacroAssumptions
        {
            /// <summary>
            /// Rows of the price deck, each carrying its Year.
            /// </summary>
            public OilPriceColumn[] OilPriceDeck;
            [JsonProperty("Info_item_1")] public string Info1;
            [JsonProperty("Info_item_2")] public string Info2;
        }

        public class OilPriceColumn
        {
          public int Year;
          public float OilPriceUdsBbl;
          /// <summary>
          /// Keys containing parentheses cannot be C# names, so these attributes bind them to the
          /// fields.
          /// </summary>
          [JsonProperty("GasOilPriceBoe(%)")]
          public float GasOilPriceBoePercentage;
          [JsonProperty("NglOilPriceBoe(%)")]
          public float NglOilPriceBoePercentage;
          public float ExchangeRateNokUsd;
          public float GasPriceUsdMmbtu;
          /// <summary>
          /// Nullable, so a null inflation value in the JSON stays null, and a missing key also
          /// leaves it null.
          /// </summary>
          [JsonProperty("InflationRate(%)")]
          public float? InflationRatePercentage;
        }
    }
}
