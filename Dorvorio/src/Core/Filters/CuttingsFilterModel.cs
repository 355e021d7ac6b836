/*
 * Cuttings filter whose value pairs a selected plot item with a float range. The model starts from
 * Default, which has no item and a zero range. A value counts as default or off when it lacks an
 * item or has a zero range, when its range equals FloatRange.One, or when it equals One scaled by
 * the maximum for the item's unit. Only trace elements (ppm) and major elements (percentage) have
 * a unit here; any other item type throws NotSupportedException.
 */
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using System;

namespace Dorvorio.Core.Filters
{
    public class CuttingsFilterModel : FilterModel<CuttingsFilterValue, CuttingsFilterValue>
    {

        public override FilterType Type { get; } = FilterType.CuttingsRange;

        public CuttingsFilterModel(LegacyFilter filter, CloudFilterHandler<CuttingsFilterValue> filterHandler, DataTypeContent content)
            : base(CuttingsFilterValue.Default, CuttingsFilterValue.Default, filter, filterHandler, content)
        {
        }

        protected override bool IsDefaultOrOffValue(CuttingsFilterValue value)
        {
            if (!value.HasValue)
                return true;

            if (value.ValueRange.Equals(FloatRange.One))
                return true;
            
            // Example: a major element maps to Percentage, so the range is default when it equals
            // One times PlotUtility.UnitMaxValue(Percentage).
            var defaultRange = FloatRange.One * PlotUtility.UnitMaxValue(GetUnit(value.Selected));
            return value.ValueRange.Equals(defaultRange);
        }

        private UnitType GetUnit(IPlotItem item)
        {
            return item.ItemType switch
            {
                PlotItemType.TraceElement => UnitType.Ppm,
                PlotItemType.MajorElement => UnitType.Percentage,
                _ => throw new NotSupportedException()
            };
        }
    }

    public struct CuttingsFilterValue : IEquatable<CuttingsFilterValue>
    {
        public IPlotItem Selected;
        public FloatRange ValueRange;
        /// <summary>
        /// Both parts are needed: an item with FloatRange.Zero, or a range with no item, has no
        /// value.
        /// </summary>
        public bool HasValue => Selected != null && ValueRange != FloatRange.Zero;

        public static CuttingsFilterValue Default => new CuttingsFilterValue(null, FloatRange.Zero);

        public CuttingsFilterValue(IPlotItem item, FloatRange range)
        {
            Selected = item;
            ValueRange = range;
        }

        public override string ToString() => $"Selected: {Selected?.Name}, ValueRange: {ValueRange}";

        public bool Equals(CuttingsFilterValue other)
        {
            // Items are compared with the static object.Equals, which accepts null on either side.
            return Equals(Selected, other.Selected) && ValueRange.Equals(other.ValueRange);
        }

        public override bool Equals(object obj)
        {
            if (obj is CuttingsFilterValue value)
                return Equals(value);

            return false;
        }

        public override int GetHashCode() => ((Selected != null ? Selected.GetHashCode() : 0) * 397) ^ ValueRange.GetHashCode();
    }
}
