/*
 * Finds discoveries that intersect the geometries returned by this filter's possible-values query.
 * RunFilter marks the filter active, clears earlier hits and counters, and runs a search that asks
 * for geometry. SaveAreasFromResponse parses each result's geometry into JSON keyed by content id,
 * and FindApaAreas sends one spatial-intersection filter per geometry. Every answer increments a
 * counter, and IsLoading stays true until answers match requests. Hits are collected without
 * duplicates and pushed to FilterManager after each successful answer, so the applied result grows
 * as responses arrive. MakeActive reapplies the stored hits.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Util;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.Content;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Surfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.PermissionHandling;
using UnityEngine;

namespace Dorvorio.Core.Filters
{
    public class DiscoveriesInApaAreaFilter : AdvancedFilterModel
    {
        /// <summary>
        /// _numberOfQueries counts intersection requests sent and _numberOfResults counts answers
        /// received; RefreshIsLoading compares the two.
        /// </summary>
        private int _numberOfQueries;
        private int _numberOfResults;
        private readonly List<Guid> _apaFilterHits;
        public override string FilterInfo => "This filter finds all Discoveries that overlap with open APA acreage.";
        public override Core.Watchables.BoolWatchable CanReset { get; }

        public DiscoveriesInApaAreaFilter(LegacyFilter filter, DataTypeContent content) : base(filter, content)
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
            FilterManager.Instance.ResetFilter(DataType, Id);
            IsActive.Value = false;
        }

        public override void RefreshActive() { }
        
        private void RefreshIsLoading()
        {
            IsLoading.Value = _numberOfQueries != _numberOfResults;
        }
        
        public override void RunFilter()
        {
            IsActive.Value = true;
            // RefreshIsLoading runs before the counters are cleared, and afterwards both are zero.
            // IsLoading therefore reads from the earlier counts until the search response adds the
            // new requests.
            RefreshIsLoading();

            _apaFilterHits.Clear();
            _numberOfQueries = 0;
            _numberOfResults = 0;
            
            var searchQuery = new SearchFilterDto(new List<string> { "geometry" }, GetPossibleValuesQuery);
            SessionManager.Instance.WebClient.Search(searchQuery, SaveAreasFromResponse);
        }

        private void SaveAreasFromResponse(HTTPRequest req, HTTPResponse res)
        {
            // The dictionary is keyed by content id, so a ContentId repeated in the response makes
            // Add throw.
            var values = new Dictionary<string, string>();
            // A failed search returns without changing the counters or the applied result.
            if (res.IsSuccess)
            {
                var response = JsonConvert.DeserializeObject<JObject>(res.DataAsText);
                var filterResult = response.GetValue("result").Values<JObject>().ToList();
                foreach (var result in filterResult)
                {
                    if (result.TryGetValue("ContentId", out var contentId)
                        && result.TryGetValue("geometry", out var geometry))
                    {
                        var geometryType = result.SelectToken("geometry").SelectToken("type");
                        if (contentId != null && geometry != null)
                        {
                            var contentIdString = contentId.ToString();
                            var geometryString = geometry.ToString();
                            // The geometry's type token selects the GeoJSON parse. The parsed
                            // object is then serialised back to JSON for the spatial query.
                            var geoJsonType = GeoJsonUtils.TryParseType(geometryType.ToString());
                            var parsedGeometry = GeoJsonUtils.Parse(geoJsonType, geometryString);
                            var parsedGeometryJson = JsonConvert.SerializeObject(parsedGeometry);

                            values.Add(contentIdString, parsedGeometryJson);
                        }
                    }
                }

                // Requests are counted before any is sent. Example: three geometries set
                // _numberOfQueries to 3, and IsLoading clears only after the third answer.
                _numberOfQueries += values.Count;
                RefreshIsLoading();
                
                FindApaAreas(values);
            }
        }

        private void FindApaAreas(Dictionary<string, string> values)
        {
            foreach (var geoJsonPoint in values.Values)
            {
                // Each geometry becomes two and-combined conditions: content type NpdDiscovery,
                // and spatial intersection with that geometry.
                var geometryFilter = new[]
                {
                    new QueryParameterDto("and", "ContentType", "=", "NpdDiscovery"),
                    new SpatialIntersectsQueryParameterDto("and", geoJsonPoint)
                };
                
                SessionManager.Instance.WebClient.Filter(geometryFilter, AddHitToList);
            }
        }

        private void AddHitToList(HTTPRequest req, HTTPResponse res)
        {
            // The answer is counted before success is checked, so a failed request still lets
            // loading finish.
            _numberOfResults += 1;
            RefreshIsLoading();

            if (res is { IsSuccess: true })
            {
                var filterResult = JsonConvert.DeserializeObject<GetFilterResultModel>(res.DataAsText);
                var results = filterResult.result;
                foreach (var result in results)
                {
                    // The Contains check keeps each discovery id once, even when it intersects
                    // several geometries.
                    if (!_apaFilterHits.Contains(result))
                        _apaFilterHits.Add(result);
                }
            
                FilterManager.Instance.ApplyFilterResult(DataType, Id, _apaFilterHits.ToArray());
            }
        }
    }
}
