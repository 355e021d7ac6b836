/*
 * Captures filter state as plain snapshot values, grouped per data type and then per content
 * entry. Each entry holds boolean, list, range, spatial and advanced settings keyed by Guid. Every
 * snapshot records a value, an active flag and whether it differs from its default, and most can
 * be built straight from a live filter model. ShortSummary counts the non-default settings of
 * active entries into a one-line text.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.Filters
{
public struct FilterSettings
{
    public Dictionary<DataType, ContentFilterSettings> Settings;
    
    /// <summary>
    /// True only when the dictionary has entries and at least one of them holds settings; a null or
    /// empty dictionary gives false.
    /// </summary>
    public bool HasSettings => Settings?.Any() == true && Settings.Values.Any(s => s.HasSettings);
    
    public static string ShortSummary(FilterSettings settings)
    {
        int GetNonDefaultCount()
        {
            if (settings.Settings == null) return 0;
            var nonDefaultCount = 0;
            foreach (var contentFilterSettings in settings.Settings.Values)
            {
                // Entries switched off contribute nothing, however many non-default settings they
                // hold.
                if (!contentFilterSettings.IsActive) continue;
                // A missing dictionary counts as zero.
                nonDefaultCount += contentFilterSettings.BooleanSettings?.Count(o => o.Value.IsNonDefault) ?? 0;
                nonDefaultCount += contentFilterSettings.ListSettings?.Count(s => s.Value.IsNonDefault) ?? 0;
                nonDefaultCount += contentFilterSettings.RangeSettings?.Count(w => w.Value.IsNonDefault) ?? 0;
                nonDefaultCount += contentFilterSettings.SpatialSettings?.Count(y => y.Value.IsNonDefault) ?? 0;
                nonDefaultCount += contentFilterSettings.AdvanceFilterSettings?.Count(z => z.Value.IsNonDefault) ?? 0;
            }

            return nonDefaultCount;
        }

        var count = GetNonDefaultCount();
        // E.g. 1 gives "1 filter is on", 3 gives "3 filters are on", and 0 gives "All filters are
        // off".
        var filtersAre = count > 1 ? "filters are" : "filter is";
        return count == 0 ? "All filters are off" : $"{count} {filtersAre} on";
    }
}


public struct ContentFilterSettings : IFilterSetting
{
    /// <summary>
    /// True when any of the five dictionaries is non-null and HasAny reports an entry in it.
    /// </summary>
    public bool HasSettings =>
        BooleanSettings?.HasAny() == true ||
        ListSettings?.HasAny() == true ||
        RangeSettings?.HasAny() == true ||
        AdvanceFilterSettings?.HasAny() == true ||
        SpatialSettings?.HasAny() == true;
    
    public System.Guid ContentId { get; set; }
    public bool IsActive { get; set; }
    public Dictionary<System.Guid, BooleanFilterSetting> BooleanSettings { get; set; }
    public Dictionary<System.Guid, ListFilterSetting> ListSettings { get; set; }
    public Dictionary<System.Guid, RangeFilterSetting> RangeSettings { get; set; }
    public Dictionary<System.Guid, SpatialFilterSetting> SpatialSettings { get; set; }
    public Dictionary<System.Guid, AdvanceFilterSetting> AdvanceFilterSettings { get; set; }
}

/// <summary>
/// Immutable snapshot: all three values are fixed at construction.
/// </summary>
public abstract class FilterSetting<TValue> : IFilterSetting
{
    public bool IsActive { get; }
    public bool IsNonDefault { get; }
    public TValue Value { get; }
    
    protected FilterSetting(bool isActive, TValue value, bool isNonDefault)
    {
        IsActive = isActive;
        IsNonDefault = isNonDefault;
        Value = value;
    }

    public override string ToString() => $"{Value}, IsActive: {IsActive}, IsNonDefault: {IsNonDefault}";
}

public class BooleanFilterSetting : FilterSetting<BooleanToggle>
{
    public BooleanFilterSetting(BooleanFilterModel model) : this(model.IsActiveSelf, model.CurrentValue) { }
    /// <summary>
    /// The stored toggle is value.Fixed(), and IsNonDefault is set when the toggle's HasEqualValues
    /// is false.
    /// </summary>
    public BooleanFilterSetting(bool isActive, BooleanToggle value) : base(isActive, value.Fixed(), !value.HasEqualValues) { }
}

public class ListFilterSetting : FilterSetting<string>
{
    /// <summary>
    /// Takes the model's own switch, IsActiveSelf, and the inverse of its IsDefault flag.
    /// </summary>
    public ListFilterSetting(ListFilterModel model) : this(model.IsActiveSelf, model.CurrentValue, !model.IsDefault) { }
    public ListFilterSetting(bool isActive, string value, bool isNonDefault) : base(isActive, value, isNonDefault) { }
}

public class RangeFilterSetting : FilterSetting<FloatRange>
{
    public RangeFilterSetting(RangeFilterModel model) : this(model.IsActiveSelf, model.CurrentValue, !model.IsDefault) { }
    public RangeFilterSetting(bool isActive, FloatRange value, bool isNonDefault) : base(isActive, value, isNonDefault) { }
}

public class SpatialFilterSetting : FilterSetting<NameGeoValue>
{
    /// <summary>
    /// Unlike the list and range snapshots, the model constructor records the effective IsActive
    /// rather than IsActiveSelf.
    /// </summary>
    public SpatialFilterSetting(SpatialFilterModel model) : base(model.IsActive, model.CurrentValue, !model.IsDefault) { }
    public SpatialFilterSetting(bool isActive, NameGeoValue value, bool isNonDefault) : base(isActive, value, isNonDefault) { }
    
}

public class AdvanceFilterSetting : FilterSetting<bool>
{
    /// <summary>
    /// A true value is the non-default state, as in FilterModelCustom, so IsNonDefault mirrors
    /// Value in both constructors.
    /// </summary>
    public AdvanceFilterSetting(FilterModelCustom model) : base(model.IsActive, model.CurrentValue, model.CurrentValue) { }
    public AdvanceFilterSetting(bool isActive, bool value, bool isNonDefault) : base(isActive, value, value) { }
}

public struct BoolWrapper : System.IEquatable<BoolWrapper>
{
    public bool Value;
    
    public BoolWrapper(bool value)
    {
        Value = value;
    }
    
    /// <summary>
    /// Each access creates a new wrapper; equality compares the wrapped bool, so True always equals
    /// True.
    /// </summary>
    public static BoolWrapper True => new BoolWrapper(true);
    public static BoolWrapper False => new BoolWrapper(false);
    
    public bool Equals(BoolWrapper other) => Value == other.Value;
    public override bool Equals(object obj) => obj is BoolWrapper other && Equals(other);
    public override int GetHashCode() => Value.GetHashCode();
}
}
