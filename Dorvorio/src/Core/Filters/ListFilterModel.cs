/*
 * Backs a single-choice list filter whose options are fetched from the server. Construction takes
 * the starting value from the content's saved initial list settings, or the empty default, and
 * then sends a search for the filter's possible values. When the search succeeds, the answers are
 * flattened into distinct strings, sorted, prefixed with the reset keyword and passed to
 * UpdateOptionsRange, and then IsInitialized is raised. The first option is therefore always the
 * reset choice, and the validation and default-value checks rely on that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Sirenix.Utilities;

namespace Dorvorio.Core.Filters
{
    public class ListFilterModel : FilterModel<List<string>, string>
    {
        private static readonly string _defaultValue = string.Empty;
        public override FilterType Type => FilterType.List;

        public ListFilterModel(LegacyFilter f, CloudFilterHandler<string> filterHandler, DataTypeContent content) :
            base(null, _defaultValue, GetInitial(f.ContentId, content.Filters, _defaultValue), f, filterHandler,
                content)
        {
            // Options arrive asynchronously, and IsInitialized is raised only inside the search
            // callback after a successful reply.
            GetPossibleFilterValues(f);
        }

        private static string GetInitial(Guid id, FilterCollection filters, string defaultValue)
        {
            // The null-conditional Any guards against a missing or empty ListSettings; a filter
            // with no saved entry starts on the empty-string default.
            if (filters.InitialState.ListSettings?.Any() == true &&
                filters.InitialState.ListSettings.TryGetValue(id, out var setting))
            {
                return setting.Value;
            }

            return defaultValue;
        }

        private void GetPossibleFilterValues(LegacyFilter f)
        {
            // Both settings must already have been added to the LegacyFilter, because the indexer
            // throws for a missing key.
            var valueToReturn = f.Settings["FilterKey"].ToString();
            var resetKeyWord = f.Settings["ResetKeyword"].ToString();
            // Requests only the FilterKey field from items that match the filter's possible-values
            // query.
            var searchFilterDto = new SearchFilterDto(new List<string> { valueToReturn }, f.GetPossibleValuesQuery);
            void OnRequestFinishedAndEdit(HTTPRequest request, HTTPResponse response)
            {
                var returnList = new List<string>();
                if (response != null && response.IsSuccess)
                {
                    var results = JsonConvert
                        .DeserializeObject<JObject>(response.DataAsText).GetValue("result").Values<JObject>()
                        .ToList();

                    foreach (var result in results)
                    {
                        // Removes every "FilterValues." occurrence, turning for example
                        // "FilterValues.Owner" into the token path "Owner" within each result
                        // object.
                        var inValue = valueToReturn.Replace("FilterValues.", "");
                        var id = result.SelectToken("ContentId");
                        var foundValueToken = result.SelectToken(inValue);
                        // Tokens with children, such as objects or arrays, are unpacked below;
                        // scalar tokens go to the else branch and are added as their text.
                        if (foundValueToken != null && foundValueToken.HasValues)
                        {
                            var part = result.SelectToken(inValue);

                            var partString = part.ToString();

                            try
                            {
                                // An array is read as a list of objects and only their
                                // LicenseeCompany entries are kept; an object contributes its
                                // property names, not its values.
                                if (partString.StartsWith("["))
                                {
                                    var infoArray =
                                        JsonConvert.DeserializeObject<Dictionary<string, object>[]>(
                                            partString);

                                    foreach (var dict in infoArray)
                                    {
                                        if (dict.TryGetValue("LicenseeCompany", out var licenseeCompany))
                                        {
                                            AddOrIgnoreToStringList(licenseeCompany.ToString(),
                                                ref returnList);
                                        }
                                    }
                                }
                                else
                                {
                                    var keys = JsonConvert
                                        .DeserializeObject<Dictionary<string, object>>(partString).Keys;
                                    AddOrIgnoreToStringList(keys, ref returnList);
                                }
                            }
                            catch (Exception e)
                            {
                                // When the text cannot be deserialised into those shapes, for
                                // example an array of plain strings, the text of each child token
                                // is added instead.
                                foreach (var value in foundValueToken)
                                {
                                    AddOrIgnoreToStringList(value.ToString(), ref returnList);
                                }
                            }
                        }
                        else if (foundValueToken != null)
                        {
                            AddOrIgnoreToStringList(foundValueToken.ToString(), ref returnList);
                        }
                    }

                    // Sorting with the default string comparer happens before the insert so the
                    // reset keyword stays first; collected ["North", "East"] becomes [reset,
                    // "East", "North"].
                    returnList = returnList.OrderBy(s => s).ToList();
                    returnList.Insert(0, resetKeyWord);

                    UpdateOptionsRange(returnList);
                    IsInitialized.Value = true;
                }
                else
                {
                    // A failed or missing response only logs, leaving the options and
                    // IsInitialized untouched.
                    Debug.LogError(
                        $"GetPossibleFilterValues failed. ListFilterModel '{Name}' ({DataType}) is not properly initialized. {response.FormatMessage()}");
                }
            }

            SessionManager.Instance.WebClient.Search(searchFilterDto, OnRequestFinishedAndEdit);
        }

        protected override bool Includes(string value)
        {
            // While OptionRange is null, every value is rejected, so RestrictedValue falls back to
            // DefaultValue.
            return OptionRange != null && OptionRange.Contains(value);
        }

        protected override string RestrictedValue(string value)
        {
            return Includes(value) ? value : DefaultValue;
        }

        /// <summary>
        /// A list holding only the reset entry, such as [reset], fails the count check, while
        /// [reset, "A"] passes.
        /// </summary>
        protected override bool ValidateAndUpdateNewOptions(List<string> options)
        {
            // allow one item since first one is the reset option
            return options != null && options.Count > 1;
        }

        /// <summary>
        /// Null, empty or out-of-range input yields an empty string instead of throwing; index 3 on
        /// a three-item list gives "".
        /// </summary>
        public static string GetFixedValue(List<string> list, int index)
        {
            if (list == null || !list.Any() || index < 0 || index >= list.Count)
            {
                return String.Empty;
            }
            return list[index];
        }

        /// <summary>
        /// Follows the same bounds rules as the list overload, applied to arrays.
        /// </summary>
        public static string GetFixedValue(string[] list, int index)
        {
            if (list == null || !list.Any() || index < 0 || index >= list.Length)
            {
                return String.Empty;
            }
            return list[index];
        }
        
        protected override bool IsDefaultOrOffValue(string value)
        {
            // Treats the first option (the reset keyword), blank text and the default value all as
            // off; with no options loaded, only the last two checks apply.
            return OptionRange?.FirstOrDefault()?.Equals(value) == true || value.IsNullOrWhitespace() ||
                   value == DefaultValue;
        }

        private static void AddOrIgnoreToStringList(IEnumerable<string> v, ref List<string> returnList)
        {
            foreach (var varS in v)
            {
                AddOrIgnoreToStringList(varS, ref returnList);
            }
        }

        private static void AddOrIgnoreToStringList(string v, ref List<string> returnList)
        {
            // Trims bracket and brace characters from both ends before trimming whitespace. So
            // "[Foo]" becomes "Foo", but " [Foo]" keeps its opening bracket, because the leading
            // space stops the first trim.
            var trimmed = v.Trim(new[] { '[', ']', '{', '}' }).Trim();
            if (trimmed.IsNullOrWhitespace())
            {
                return;
            }

            // The duplicate check is case-sensitive, so "Foo" and "foo" are both kept.
            if (returnList.Contains(trimmed))
            {
                return;
            }

            returnList.Add(trimmed);
        }
    }
}
