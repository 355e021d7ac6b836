/*
 * Serializable forms of four filter setting types: boolean, list, advance and range. Each
 * constructor copies IsActive and the filter's value from a source setting, and each ToNiceObject
 * rebuilds the setting from the stored fields. A null source yields an active setting with every
 * other field left at its default, e.g. a range from 0 to 0, or both boolean toggles off.
 */
using Dorvorio.Core.Filters;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Models.Filters
{
   public class BooleanFilterSettingJson : ISerializable<BooleanFilterSetting>
    {
        public bool IsActive;
        
        public bool True;
        public bool False;

        public BooleanFilterSettingJson(BooleanFilterSetting source)
        {
            if (source == null)
            {
                IsActive = true;
                return;
            }
            
            IsActive = source.IsActive;
            // True and False are read out of the source's BooleanToggle value and recombined into
            // a new BooleanToggle in ToNiceObject.
            True = source.Value.True;
            False = source.Value.False;
        }

        public BooleanFilterSetting ToNiceObject()
        {
            return new BooleanFilterSetting(IsActive, new BooleanToggle(True, False));
        }
    }

    public class ListFilterSettingJson : ISerializable<ListFilterSetting>
    {
        public bool IsActive;
        
        public bool IsNonDefault;
        public string Value;

        public ListFilterSettingJson(ListFilterSetting source)
        {
            if (source == null)
            {
                IsActive = true;
                return;
            }

            IsActive = source.IsActive;
            // IsNonDefault is not copied from the source here; ToNiceObject passes on whatever the
            // field holds.
            Value = source.Value;
        }

        public ListFilterSetting ToNiceObject()
        {
            return new ListFilterSetting(IsActive, Value, IsNonDefault);
        }
    }
    
    public class AdvanceFilterSettingJson : ISerializable<AdvanceFilterSetting>
    {
        public bool IsActive;
        
        public bool IsNonDefault;
        public bool Value;

        public AdvanceFilterSettingJson(AdvanceFilterSetting source)
        {
            if (source == null)
            {
                IsActive = true;
                return;
            }

            IsActive = source.IsActive;
            Value = source.Value;
        }

        public AdvanceFilterSetting ToNiceObject()
        {
            return new AdvanceFilterSetting(IsActive, Value, IsNonDefault);
        }
    }

    public class RangeFilterSettingJson : ISerializable<RangeFilterSetting>
    {
        public bool IsActive;
        
        public bool IsNonDefault;
        public float From;
        public float To;

        public RangeFilterSettingJson(RangeFilterSetting source)
        {
            if (source == null)
            {
                IsActive = true;
                return;
            }
            
            IsActive = source.IsActive;
            From = source.Value.From;
            To = source.Value.To;
        }

        public RangeFilterSetting ToNiceObject()
        {
            // From and To are paired back into a FloatRange in the order stored; nothing here
            // checks that From is not greater than To.
            return new RangeFilterSetting(IsActive, new FloatRange(From, To), IsNonDefault);
        }
    }
}
