using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Models.Filters
{
    /// <summary>
    /// Stores the filter settings per data type as two parallel arrays: entry i of DataTypes (the
    /// data type's name) belongs to entry i of Settings.
    /// </summary>
    public class FilterSettingsJson : ISerializable<FilterSettings>
    {
        public string[] DataTypes;
        public ContentFilterSettingsJson[] Settings;

        public FilterSettingsJson()
        {
        }

        public FilterSettingsJson(FilterSettings source)
        {
            DataTypes = source.Settings?.Keys.Select(t => t.ToString()).ToArray();
            Settings = source.Settings?.Values.Select(s => new ContentFilterSettingsJson(s)).ToArray();
        }

        /// <summary>
        /// A record without entries gives settings with an empty dictionary.
        /// </summary>
        public FilterSettings ToNiceObject()
        {
            var settings = new Dictionary<DataType, ContentFilterSettings>();
            for (var i = 0; i < (DataTypes?.Length ?? 0); i++)
                settings[DataTypes[i].ParseEnum(default(DataType))] = Settings[i].ToNiceObject();

            return new FilterSettings { Settings = settings };
        }
    }
}
