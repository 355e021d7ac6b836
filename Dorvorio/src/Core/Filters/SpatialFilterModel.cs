/*
 * Filter model whose value is one named geometry chosen from options loaded from the server. The
 * constructor takes the initial choice from the content's spatial settings, then searches for the
 * filter key and geometry of every result. Each pair becomes a NameGeoValue holding the name and
 * the geometry, parsed by GeoJsonUtils and serialized back to JSON. A reset entry, named by the
 * ResetKeyword setting and with an empty geometry, is put first; then the options are updated and
 * IsInitialized is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Models.API.Filter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Dorvorio.IO.utils;
using Sirenix.Utilities;

namespace Dorvorio.Core.Filters
{
    public class SpatialFilterModel : FilterModel<List<NameGeoValue>, NameGeoValue>
    {
        /// <summary>
        /// Static so it can be passed in the base-constructor arguments.
        /// </summary>
        private static readonly NameGeoValue _defaultValue = NameGeoValue.Default;

        public override FilterType Type => FilterType.Spatial;

        public SpatialFilterModel(LegacyFilter f, CloudFilterHandler<NameGeoValue> filterHandler, DataTypeContent content) : base(
            optionRange: null,
            defaultValue: _defaultValue,
            initial: GetInitial(f.ContentId, content.Filters, _defaultValue), f, filterHandler, content)
        {
            GetPossibleFilterValues(f);
        }

        private static NameGeoValue GetInitial(Guid id, FilterCollection filters, NameGeoValue defaultValue)
        {
            var settings = filters.InitialState.SpatialSettings;
            if (settings != null && settings.Any() && filters.InitialState.SpatialSettings.TryGetValue(id, out var setting))
                return setting.Value;

            return defaultValue;
        }

        private void GetPossibleFilterValues(LegacyFilter f)
        {
            var valueToReturn = f.Settings["FilterKey"].ToString();
            var resetKeyWord = f.Settings["ResetKeyword"].ToString();
            var restOfFilter = f.GetPossibleValuesQuery;
            var searchFilterDto = new SearchFilterDto(new List<string>{valueToReturn, "geometry"}, restOfFilter);
            SessionManager.Instance.WebClient.Search(searchFilterDto, (request, response) =>
            {
                // Built fresh for each response, so the options are replaced, not merged.
                var tempOptionRange = new List<NameGeoValue>();
                if (response is {IsSuccess: true})
                {
                    var results = JsonConvert.DeserializeObject<JObject>(response.DataAsText);
                    var resultList = results.GetValue("result").Values<JObject>().ToList();
                    foreach (var result in resultList)
                    {
                        // Strips "properties." to get the property name, e.g. "properties.Name"
                        // becomes "Name"; TryGetValue then looks only at that top-level property
                        // of the result.
                        var value = valueToReturn.Replace("properties.", "");
                        if (result.TryGetValue(value, out var valueToken) &&
                            result.TryGetValue("geometry", out var geo))
                        {
                            // The geometry's type string selects how GeoJsonUtils parses the
                            // geometry text.
                            var type = result.SelectToken("geometry").SelectToken("type");
                            if (valueToken != null && geo != null)
                            {
                                var wellName = valueToken.ToString();
                                var serializeObject = JsonConvert.SerializeObject(GeoJsonUtils.Parse(GeoJsonUtils.TryParseType(type.ToString()), geo.ToString()));
                                var nameGeoValue = new NameGeoValue(wellName, serializeObject);
                                tempOptionRange.Add(nameGeoValue);
                            }
                        }
                    }
                    //handling default value of a spatial filter
                    var defaultSpatialValue = new NameGeoValue(resetKeyWord, string.Empty);
                    // Index 0 matters: IsDefaultOrOffValue compares against the first option.
                    tempOptionRange.Insert(0, defaultSpatialValue);

                    UpdateOptionsRange(tempOptionRange);
                    IsInitialized.Value = true;
                }
                else
                {
                    // On failure the options stay as they were and IsInitialized is not set.
                    Debug.LogError($"GetPossibleFilterValues failed. SpatialFilterModel '{Name}' " +
                                   $"is ot properly initialized. {response.FormatMessage()}");
                }
           });
        }

        /// <summary>
        /// Off when the value matches the first (reset) option's geometry, has a blank geometry, or
        /// equals the default; before the options load, OptionRange is null and only the last two
        /// tests apply.
        /// </summary>
        protected override bool IsDefaultOrOffValue(NameGeoValue value) =>
            OptionRange?.FirstOrDefault().Value?.Equals(value.Value) == true ||
            value.Value.IsNullOrWhitespace() ||
            value.Equals(DefaultValue);
    }
}
