/*
 * Converts ContentFilterSettings to and from a serializable shape in which each of the four filter
 * dictionaries is split into a parallel pair of arrays. One array holds the Guid keys as strings
 * and the other holds their settings as the JSON setting types. The constructor fills these pairs
 * from a source's dictionaries, and ToNiceObject rebuilds each dictionary by index. The rebuilt
 * dictionaries are never null; an absent id array simply gives an empty one.
 */
using Dorvorio.Core.Filters;
using Dorvorio.IO.Serialization;
using System;
using System.Linq;

namespace Dorvorio.Models.Filters
{
    public class ContentFilterSettingsJson : ISerializable<ContentFilterSettings>
    {
        public bool IsActive;

        public string[] BooleanFilterIds;
        public BooleanFilterSettingJson[] BooleanFilters;
        public string[] ListFilterIds;
        public ListFilterSettingJson[] ListFilters;
        public string[] RangeFilterIds;
        public RangeFilterSettingJson[] RangeFilters;
        public string[] AdvanceFilterIds;
        public AdvanceFilterSettingJson[] AdvanceFilters;

        /// <summary>
        /// A null source leaves IsActive false and every array null, which ToNiceObject turns into
        /// an inactive setting with four empty dictionaries.
        /// </summary>
        public ContentFilterSettingsJson(ContentFilterSettings? source)
        {
            if (source != null)
            {
                IsActive = source.Value.IsActive;

                // Keys and Values are read from the same dictionary, so id i and filter i describe
                // the same entry; a null dictionary leaves both arrays null.
                BooleanFilterIds = source.Value.BooleanSettings?.Keys.Select((id) => id.ToString()).ToArray();
                BooleanFilters = source.Value.BooleanSettings?.Values
                    .Select((f) => new BooleanFilterSettingJson(f)).ToArray();

                ListFilterIds = source.Value.ListSettings?.Keys.Select((id) => id.ToString()).ToArray();
                ListFilters = source.Value.ListSettings?.Values
                    .Select((f) => new ListFilterSettingJson(f)).ToArray();

                RangeFilterIds = source.Value.RangeSettings?.Keys.Select((id) => id.ToString()).ToArray();
                RangeFilters = source.Value.RangeSettings?.Values
                    .Select((f) => new RangeFilterSettingJson(f)).ToArray();

                AdvanceFilterIds = source.Value.AdvanceFilterSettings?.Keys.Select((id) => id.ToString()).ToArray();
                AdvanceFilters = source.Value.AdvanceFilterSettings?.Values
                    .Select((f) => new AdvanceFilterSettingJson(f)).ToArray();
            }
        }

        public ContentFilterSettings ToNiceObject()
        {
            var booleanSettings = new System.Collections.Generic.Dictionary<System.Guid, BooleanFilterSetting>();
            if (BooleanFilterIds != null && this.BooleanFilters.Any())
            {
                // Walks the id array and takes the filter at the same index, e.g. ids [a, b] with
                // filters [x, y] give {a: x, b: y}. A filter array shorter than the id array
                // throws IndexOutOfRangeException. An id that is not a valid Guid makes the Guid
                // constructor throw FormatException, and a repeated id makes Add throw
                // ArgumentException.
                for (int i = 0; i < BooleanFilterIds.Length; i++)
                {
                    booleanSettings.Add(new System.Guid(BooleanFilterIds[i]), this.BooleanFilters[i].ToNiceObject());
                }
            }

            var listSettings = new System.Collections.Generic.Dictionary<System.Guid, ListFilterSetting>();
            if (ListFilterIds != null && this.ListFilterIds.Any())
            {
                for (int i = 0; i < this.ListFilterIds.Length; i++)
                {
                    listSettings.Add(new System.Guid(ListFilterIds[i]), this.ListFilters[i].ToNiceObject());
                }
            }
            
            var rangeSettings = new System.Collections.Generic.Dictionary<System.Guid, RangeFilterSetting>();
            if (RangeFilterIds != null && this.RangeFilterIds.Any())
            {
                for (int i = 0; i < this.RangeFilterIds.Length; i++)
                {
                    rangeSettings.Add(new System.Guid(RangeFilterIds[i]), this.RangeFilters[i].ToNiceObject());
                }
            }
            
            var advanceSettings = new System.Collections.Generic.Dictionary<System.Guid, AdvanceFilterSetting>();
            if (AdvanceFilterIds != null && this.AdvanceFilterIds.Any())
            {
                for (int i = 0; i < this.AdvanceFilterIds.Length; i++)
                {
                    advanceSettings.Add(new System.Guid(AdvanceFilterIds[i]), this.AdvanceFilters[i].ToNiceObject());
                }
            }
            
            // Each dictionary is a new instance built above, so the result shares no collections
            // with this object.
            return new ContentFilterSettings()
            {
                IsActive = this.IsActive,
                BooleanSettings = booleanSettings,
                ListSettings = listSettings,
                RangeSettings = rangeSettings,
                AdvanceFilterSettings = advanceSettings
            };
        }
    }
}
