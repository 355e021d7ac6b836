using System;
using System.Linq;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Models.Tags;
using Dorvorio.Pres.MapObjects.Tags;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// The user's settings about the data (the tags), kept in a preference file of their own on
    /// the server.
    /// </summary>
    public class DataSettings : IDataSettings
    {
        private const string MapObjectTagsKey = "MapObjectTags";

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
    }
}
