/*
 * Filter model whose value is a float range within an option range learned from the server. The
 * constructor seeds options and default with 0..1 and takes the initial value from the content's
 * stored range settings for this filter's content id. It then starts an asynchronous search for
 * the filter key's values; when that returns, their minimum and maximum become the option range
 * and IsInitialized is set.
 */
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.Core.Filters
{
    public class RangeFilterModel : FilterModel<FloatRange, FloatRange>
    {
        public override FilterType Type => FilterType.Range;

        public RangeFilterModel(LegacyFilter filter,
            CloudFilterHandler<FloatRange> filterHandler, DataTypeContent content) : base(
            optionRange: new FloatRange(0f, 1f), 
            defaultValue: new FloatRange(0f, 1f),
            initial: GetInitial(filter.ContentId, content.Filters, new FloatRange(0f, 1f)), filter, filterHandler,
            content)
        {
            GetPossibleRangeValues(filter);
        }

        private void GetPossibleRangeValues(LegacyFilter f)
        {
            var valueToReturn = f.Settings["FilterKey"].ToString();
            var allValues = new List<float>();
            var restOfFilter = f.GetPossibleValuesQuery;
            var searchFilterDto = new SearchFilterDto(new List<string> {valueToReturn}, restOfFilter);
            SessionManager.Instance.WebClient.Search(searchFilterDto, (request, response) =>
            {
                if (response is {IsSuccess: true})
                {
                    JObject results = JsonConvert.DeserializeObject<JObject>(response.DataAsText);
                    foreach (var result in results.GetValue("result").Values<JObject>())
                    {
                        // Strips the "FilterValues." prefix to get the path inside each result,
                        // e.g. "FilterValues.Phie" becomes "Phie".
                        var value = valueToReturn.Replace("FilterValues.", "");
                        var id = result.SelectToken("ContentId");
                        var property = result.SelectToken(value);
                        // A token with children is an array: a single element is cast directly,
                        // several are each converted and added.
                        if (property != null && property.HasValues)
                        {
                            if (property.Values().Count() == 1)
                            {
                                var x = (float) property.Values().First();
                                allValues.Add(x);
                                continue;
                            }

                            var values = result.SelectToken(value).Select(x => (float) x).ToList();
                            allValues.AddRange(values);
                        }
                        else if (property != null)
                        {
                            // A scalar token without children is read as one float.
                            var x = result.GetValue(value).Value<float>();
                                allValues.Add(x);                           
                        }                  
                    }
                    
                    // Example: values 0.05, 0.3 and 0.12 give 0.05..0.3; with no values the range
                    // stays 0..1.
                    var range = new FloatRange(0f, 1f);
                    if (allValues.Any())
                        range = new FloatRange(allValues.Min(), allValues.Max());

                    UpdateOptionsRange(range);
                    // Set after UpdateOptionsRange so the range is already in place when
                    // initialization is reported.
                    IsInitialized.Value = true;
                }
                else
                {
                    // On failure the option range keeps its constructor value and IsInitialized is
                    // not set.
                    Debug.LogError($"GetPossibleFilterValues failed. RangeFilterModel '{Name}' " +
                                   $"is ot properly initialized. {response.FormatMessage()}");
                }
            });
        }

        /// <summary>
        /// Static because it runs in the base-constructor arguments, before the instance exists;
        /// returns the default when there are no settings or none for this id.
        /// </summary>
        private static FloatRange GetInitial(Guid id, FilterCollection filters, FloatRange defaultValue)
        {
            var settings = filters.InitialState.RangeSettings;
            if (settings != null && settings.Any() && filters.InitialState.RangeSettings.TryGetValue(id, out var setting))
                return setting.Value;

            return defaultValue;
        }

        protected override bool Includes(FloatRange value) => OptionRange.Includes(value);

        protected override FloatRange RestrictedValue(FloatRange value) => FloatRange.Clamp(value, OptionRange);

        protected override bool ValidateAndUpdateNewOptions(FloatRange options)
        {
            // A zero range is rejected. An unchanged range returns true without touching any
            // values, since zero was already excluded above. A new range, e.g. 0.05..0.3, resets
            // both the current and the default value to that full range.
            if (options.Equals(FloatRange.Zero))
                return false;
            if (OptionRange.Equals(options))
            {
                return !options.Equals(FloatRange.Zero);
            }

            CurrentValue = options;
            DefaultValue = options;
            return true;
        }

        /// <summary>
        /// Zero and the full option range both mean the filter narrows nothing.
        /// </summary>
        protected override bool IsDefaultOrOffValue(FloatRange value) => 
            value.Equals(FloatRange.Zero) || value.Equals(OptionRange);
    }
}
