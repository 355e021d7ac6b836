/*
 * Finds discoveries whose geometry intersects areas returned by a search, in two stages. RunFilter
 * clears earlier hits and sends one geometry search built from GetPossibleValuesQuery.
 * SaveAreasFromResponse turns each returned geometry into GeoJSON, and FindApaAreas then sends one
 * spatial filter request per area, limited to ContentType NpdDiscovery. Each AddHitToList callback
 * merges the returned ids into a shared hit list and reapplies the whole list through
 * FilterManager, so results show up as responses arrive. Two counters, requests sent against
 * responses received, drive IsLoading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Dorrevia.GT_API_Client.Scripts.Models;
using Dorvorio.Dorrevia.GT_API_Client.Scripts.Models.Filter;
using Dorvorio.IO.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Pres.Managers
{
    public class DiscoveriesInApaAreaFilter : AdvancedFilterModel
    {
        /// <summary>
        /// Number of spatial filter requests issued in the current run; compared with
        /// _numberOfResults to tell whether loading is still in progress.
        /// </summary>
        private int _numberOfQueries;
        private int _numberOfResults;
        /// <summary>
        /// Distinct ids gathered across all responses of the current run; MakeActive reapplies them
        /// without querying again.
        /// </summary>
        private readonly List<Guid> _apaFilterHits;

        public override string FilterInfo => "This filter finds all Discoveries that overlap with open APA acreage.";
        public override BoolWatchable CanReset { get; }

        public DiscoveriesInApaAreaFilter(Core.Filters.LegacyFilter filter, DataTypeContent content)
            : base(filter, content)
        {
            _apaFilterHits = new List<Guid>();
        }

        public override void MakeActive()
        {
            FilterManager.Instance.ApplyFilterResult(DataType, Id, _apaFilterHits.ToArray());
            IsActive.Value = true;
        }

        public override void ResetFilter()
        {
            FilterManager.Instance.ResetFilter(DataType,Id);
            IsActive.Value = false;
        }

        public override void RefreshActive()
        {
        }

        private void RefreshIsLoading()
        {
            // True while some requests are unanswered: with 3 queries and 1 result it is true, and
            // with 3 and 3 it is false.
            IsLoading.Value = _numberOfQueries != _numberOfResults;
        }

        public override void RunFilter()
        {
            IsActive.Value = true;
            RefreshIsLoading();

            _apaFilterHits.Clear();

            // After the reset both counters are equal, so the filter reads as not loading until
            // the search response adds the number of areas.
            _numberOfQueries = 0;
            _numberOfResults = 0;
            
            var search = new SearchFilterDto(new List<string>()
            {
                "geometry"
            }, GetPossibleValuesQuery);
            SessionManager.Instance.WebClient.Search(search, SaveAreasFromResponse);
        }

        private void SaveAreasFromResponse(HTTPRequest req, HTTPResponse res)
        {
            var idValueDict = new Dictionary<string, string>();

            // If the search fails, no area requests are sent and the hit list stays empty.
            if (res != null && res.IsSuccess)
            {
                var results = JsonConvert.DeserializeObject<JObject>(res.DataAsText).GetValue("result");
                var resultList = results.Values<JObject>().ToList();
                
                foreach (var result in resultList)
                {
                    if (result.TryGetValue("ContentId", out var id) && result.TryGetValue("geometry", out var value))
                    {
                        var geometryType = result.SelectToken("geometry").SelectToken("type");
                        
                        if (id != null && value != null)
                        {
                            var contentIdString = id.ToString();
                            var geometryString = value.ToString();
                            var jsonValue =  JsonConvert.SerializeObject(GeoJsonUtils.Parse(GeoJsonUtils.TryParseType(geometryType.ToString()), geometryString));
                            // Keys are ContentIds, and Add throws ArgumentException if the same id
                            // appears twice in one response.
                            idValueDict.Add(contentIdString, jsonValue);
                        }
                    }
                }

                // The count is added before FindApaAreas sends anything, so IsLoading is already
                // true when the first callback arrives. With zero areas the counters stay equal
                // and IsLoading stays false.
                _numberOfQueries += idValueDict.Values.Count;
                RefreshIsLoading();
                FindApaAreas(idValueDict);
            }
        }

        private void FindApaAreas(Dictionary<string, string> values)
        {
            foreach (var val in values.Values)
            {
                var query = new[]
                {
                    new QueryParameterDto("and", "ContentType", "=", "NpdDiscovery"),
                    new SpatialIntersectsQueryParameterDto("and", val)
                };

                SessionManager.Instance.WebClient.Filter(query, AddHitToList);
            }
        }

        private void AddHitToList(HTTPRequest req, HTTPResponse res)
        {
            // Counted before the success check, so a failed request still counts as answered and
            // IsLoading can clear.
            _numberOfResults++;
            RefreshIsLoading();
            
            if (res != null && res.IsSuccess)
            {
                var responseData = JsonConvert.DeserializeObject<GetFilterResultModel>(res.DataAsText);
                
                var newGuids = responseData.result;

                foreach (var guid in newGuids)
                {
                    // Drops ids already found through another overlapping area. Contains scans the
                    // list, so each merge grows linearly with the hits so far.
                    if (!_apaFilterHits.Contains(guid))
                    {
                        _apaFilterHits.Add(guid);
                    }
                }
                // The full accumulated list is reapplied after every response, not just the new
                // ids.
                FilterManager.Instance.ApplyFilterResult(DataType,Id,_apaFilterHits.ToArray());
            }
        }
    }
}
