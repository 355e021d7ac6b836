using System;
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Shared.Models.GeoJson.Utils;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;

namespace Dorvorio.Core.Search
{
    /// <summary>
    /// The in-application search index: the features drawn on the map, by data type and content
    /// id, searched by their "Name". A hit comes back as a feature with its geometry and the
    /// properties the search list shows: Name, SearchParameter (the property matched), Source (the
    /// data type) and ContentId.
    /// </summary>
    public class SearchManager : ISearchManager
    {
        private static SearchManager _instance;

        private readonly Dictionary<DataType, Dictionary<Guid, Feature>> _index = new Dictionary<DataType, Dictionary<Guid, Feature>>();

        public static ISearchManager GetManager() => _instance ??= new SearchManager();

        /// <summary>
        /// A feature already indexed under the same content id is replaced.
        /// </summary>
        public void AddToSearch(Feature[] features, DataType type)
        {
            if (!_index.TryGetValue(type, out var byId))
                _index[type] = byId = new Dictionary<Guid, Feature>();

            foreach (var feature in features.Where(f => f?.Properties != null && f.Properties.ContainsKey("Name")))
                byId[feature.GetContentId()] = feature;
        }

        public void RemoveDataType(DataType dataType) => _index.Remove(dataType);

        public void RemoveKeys(MapObject[] mapObjects)
        {
            foreach (var mapObject in mapObjects)
            foreach (var byId in _index.Values)
                byId.Remove(mapObject.ContentId);
        }

        /// <summary>
        /// Matching ignores case; hits are ordered by name.
        /// </summary>
        public FeatureCollection Search(string key, SearchOptions option)
        {
            var hits = new List<Feature>();
            foreach (var pair in _index)
            foreach (var feature in pair.Value.Values)
            {
                var name = feature.Properties["Name"]?.ToString() ?? string.Empty;
                if (!Matches(name, key, option)) continue;

                hits.Add(new Feature(feature.Geometry, new Dictionary<string, object>
                {
                    { "Name", name },
                    { "SearchParameter", "Name" },
                    { "Source", pair.Key.ToString() },
                    { "ContentId", feature.GetContentId().ToString() }
                }));
            }

            return new FeatureCollection(hits.OrderBy(f => f.Properties["Name"].ToString()).ToList());
        }

        private static bool Matches(string name, string key, SearchOptions option) => option switch
        {
            SearchOptions.EXACT => string.Equals(name, key, StringComparison.OrdinalIgnoreCase),
            SearchOptions.STARTS_WITH => name.StartsWith(key, StringComparison.OrdinalIgnoreCase),
            _ => name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0
        };
    }
}
