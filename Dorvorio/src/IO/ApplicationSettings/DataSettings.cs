using System;
using System.Linq;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Models.ApplicationSettings.Tools;
using Dorvorio.Models.Tags;
using Dorvorio.Pres.MapObjects.Tags;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// The user's settings about the data (the tags), kept in a preference file of their own on
    /// the server.
    /// </summary>
    public class DataSettings : IDataSettings
    {
        private const string MapObjectTagsKey = "MapObjectTags";
        private const string RadiusRulersKey = "RadiusRulers";
        private const string LinearRulersKey = "LinearRulers";
        private const string CustomPolygonsKey = "CustomPolygons";

        /// <summary>
        /// Fires each time the settings file has arrived (or turned out to be missing).
        /// </summary>
        public static event Action OnGotCloudDataSettings;

        private readonly CloudJsonValueStorage _values = new CloudJsonValueStorage("DataSettings.json");

        /// <summary>
        /// Needs a signed-in user; OnGotCloudDataSettings fires when done.
        /// </summary>
        public void LoadFromCloud()
        {
            _values.Load(() => OnGotCloudDataSettings?.Invoke());
        }

        /// <summary>
        /// Empty when the user has no tags stored.
        /// </summary>
        public MapObjectTag[] MapObjectTags
        {
            get => _values.GetJsonEnumerable<MapObjectTag, MapObjectTagJson>(MapObjectTagsKey).ToArray();
            set => _values.SetJsonEnumerable(MapObjectTagsKey, value, tag => new MapObjectTagJson(tag));
        }

        /// <summary>
        /// The radius rulers drawn on the map; empty when none are stored.
        /// </summary>
        public RadiusRulerData[] RadiusRulers
        {
            get => _values.GetJsonEnumerable<RadiusRulerData, RadiusRulerDataDto>(RadiusRulersKey).ToArray();
            set => _values.SetJsonEnumerable(RadiusRulersKey, value, ruler => new RadiusRulerDataDto(ruler));
        }

        public LinearRulerData[] LinearRulers
        {
            get => _values.GetJsonEnumerable<LinearRulerData, LinearRulerDataDto>(LinearRulersKey).ToArray();
            set => _values.SetJsonEnumerable(LinearRulersKey, value, ruler => new LinearRulerDataDto(ruler));
        }

        /// <summary>
        /// The polygons drawn by the user, as GeoJSON features.
        /// </summary>
        public Feature[] CustomPolygons
        {
            get => JsonConvert.DeserializeObject<Feature[]>(_values.GetString(CustomPolygonsKey, "[]"));
            set => _values.SetString(CustomPolygonsKey, JsonConvert.SerializeObject(value));
        }
    }
}
