/*
 * Stores layer settings as a JSON sequence under the given key, turning each IMainLayerSettings
 * into MainLayerSettingsJson when written.
 */
using Dorvorio.IO.ValueStorage;
using Dorvorio.Models.DataSourceLayer;

namespace Dorvorio.IO.Serialization
{
    public class StoredLayerInfos : StoredEnumerableReference<IMainLayerSettings, MainLayerSettingsJson>
    {
        public StoredLayerInfos(IValueStorage values, string key) : base(values, key)
        {
        }

        protected override MainLayerSettingsJson ToJson(IMainLayerSettings value)
        {
            return new MainLayerSettingsJson(value);
        }
    }
}
