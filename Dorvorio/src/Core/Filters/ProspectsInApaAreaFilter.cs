/*
 * Runs a two-stage server search. It first fetches the geometry of the areas selected by the
 * filter's possible-values query. It then groups those shapes into merged multipolygons and sends
 * one spatial query per group for Prospect items that intersect it. Hits from every reply are
 * merged into one de-duplicated id list, which is pushed to FilterManager after each successful
 * reply. Two counters, queries sent and replies received, drive IsLoading, so RunFilter must reset
 * them before any callback arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.Content;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.API.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Core.Filters
{
    //filter that finds all Prospects that overlap with any open APA acreage
    public class ProspectsInApaAreaFilter : AdvancedFilterModel
    {
        public override string FilterInfo => "This filter finds all Prospects that overlap with open APA acreage.";
        public override Watchables.BoolWatchable CanReset { get; }

        /// <summary>
        /// Expected replies for the current run; IsLoading stays true until _numberOfResults
        /// reaches this number.
        /// </summary>
        private int _numberOfQueries;
        private int _numberOfResults;

        /// <summary>
        /// Survives ResetFilter, which clears only FilterManager's result, so MakeActive can
        /// re-apply the last run's hits without querying again.
        /// </summary>
        private readonly List<Guid> _apaFilterHits;

        public ProspectsInApaAreaFilter(LegacyFilter filter, DataTypeContent content) : base(filter, content)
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

        public override void RefreshActive()
        {
        }

        private void RefreshIsLoading()
        {
            IsLoading.Value = _numberOfQueries != _numberOfResults;
        }
        
        public override void RunFilter()
        {
            IsActive.Value = true;
            RefreshIsLoading();
            _apaFilterHits.Clear();
            // Counting the pending area search as one query makes the second RefreshIsLoading set
            // IsLoading to true; the first call still sees the previous run's counters.
            _numberOfQueries = 1;
            _numberOfResults = 0;
            RefreshIsLoading();

            //get all apa areas
            var searchFilterDto = new SearchFilterDto(new List<string> { "geometry" }, GetPossibleValuesQuery);
            SessionManager.Instance.WebClient.Search(searchFilterDto, SaveAreasFromResponse);
        }
        
        private void SaveAreasFromResponse(HTTPRequest req, HTTPResponse res)
        {
            var geoDict = new Dictionary<string, IGeometryObject>();

            if (res != null && res.IsSuccess)
            {
                var results = JsonConvert
                    .DeserializeObject<JObject>(res.DataAsText).GetValue("result").Values<JObject>()
                    .ToList();

                foreach (var result in results)
                {
                    // Items missing ContentId or geometry are skipped, and a ContentId repeated
                    // across results makes Dictionary.Add throw.
                    if (result.TryGetValue("ContentId", out var id) && result.TryGetValue("geometry", out var geo))
                    {
                        var geoType = result.SelectToken("geometry").SelectToken("type");
                        if (id != null && geo != null)
                        {
                            var key = id.ToString();
                            var geoString = geo.ToString();
                            // Parses the geometry JSON according to its declared GeoJSON type.
                            var parsedGeo = GeoJsonUtils.Parse(GeoJsonUtils.TryParseType(geoType.ToString()), geoString);
                            geoDict.Add(key, parsedGeo);
                        }
                    }
                }

                //when all polygons are collected, merge multipolygons when possible
                //and in any case, store a list of geos
                var geos = new List<IGeometryObject>();
                // Groups areas five at a time in dictionary order; 12 areas give batches of 5, 5
                // and 2, so at most 3 queries.
                for (int i = 0; i < geoDict.Count; i = i + 5)
                {
                    var geo = MergePolys(geoDict.Values.Skip(i).Take(5).ToList());
                    geos.Add(geo);
                }

                //then for each such geo, do a spatial query using geoJson as string
                _numberOfQueries = geos.Count(g => g != null);
                RefreshIsLoading();

                foreach (var geo in geos)
                {
                    if (geo != null)
                        FindApaAreas(geo);
                }
            }
            else
            {
                // A failed area search sends no spatial query, and setting the expected total to 0
                // matches the 0 replies, which clears IsLoading.
                _numberOfQueries = 0;
                RefreshIsLoading();
            }
        }

        private void FindApaAreas(IGeometryObject obj)
        {
            //make geojson from geometry
            var wkt = JsonConvert.SerializeObject(obj);
            // The merged shape goes out as GeoJSON text from SerializeObject, paired with a clause
            // that limits matches to ContentType Prospect.
            var qPs = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "Prospect"),
                new SpatialIntersectsQueryParameterDto("and", wkt)
            };

            SessionManager.Instance.WebClient.Filter(qPs, AddHitToList);
        }

        //merges list of polygons and multipolygons into a multipolygon
        private IGeometryObject MergePolys(List<IGeometryObject> objects)
        {
            //new multipolygon from all polygons in all
            var multis = objects
                .Select(o => o as MultiPolygon ?? (o is Polygon ? new MultiPolygon(new List<Polygon> { (Polygon)o }) : null))
                .Where(m => m != null)
                .ToList();
            // Polygons are wrapped as single-polygon MultiPolygons and every other geometry type
            // is dropped; [Polygon A, MultiPolygon {B, C}, Point] keeps A, B and C.
            if (multis.Count > 0)
            {
                // Polygons and MultiPolygons in the batch are merged. A batch with neither gives
                // null and sends no query.
                return GetFromMultiPolygonList(multis);
            }

            return null;
        }

        //create a new MultiPolygon from a number of MultiPolygons
        MultiPolygon GetFromMultiPolygonList(List<MultiPolygon> geos)
        {
            var polys = new List<Polygon>();

            foreach (var multiPolygon in geos)
            {
                // Flattens each MultiPolygon's polygons into one list, keeping batch order.
                polys.AddRange(multiPolygon.Coordinates.ToList());
            }

            var multiPoly = new MultiPolygon(polys);

            return multiPoly;
        }

        //store filter hit
        private void AddHitToList(HTTPRequest req, HTTPResponse res)
        {
            //update _numberOfResults
            // Counted before the success check, so a failed query still counts as answered.
            _numberOfResults++;

            if (res != null)
            {

                //store hits
                if (res.IsSuccess)
                {
                    var hits = JsonConvert.DeserializeObject<GetFilterResultModel>(res.DataAsText);

                    // Adds only ids not already held, so a prospect hit by several batches appears
                    // once.
                    foreach (var id in hits.result)
                    {
                        if (!_apaFilterHits.Contains(id))
                            _apaFilterHits.Add(id);
                    }

                    // Pushes the cumulative list after each successful reply, so the applied
                    // result grows as replies arrive instead of waiting for the last one.
                    FilterManager.Instance.ApplyFilterResult(DataType, Id, _apaFilterHits.ToArray());
                }
            }

            RefreshIsLoading();
        }
    }
}
