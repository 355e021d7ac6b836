/*
 * Boolean filter whose value is a BooleanToggle, with one flag for keeping true items and one for
 * keeping false items. The model starts from the collection's saved initial state for this filter
 * id, or from On when nothing is stored. Any toggle whose two flags match counts as the default or
 * off value. Both labels are stored before the model is marked initialised.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.Content;

namespace Dorvorio.Core.Filters
{
    public class BooleanFilterModel : FilterModel<BooleanToggle, BooleanToggle>
    {
        public readonly string TrueLabel;
        public readonly string FalseLabel;
        
        public override FilterType Type => FilterType.Boolean;

        public BooleanFilterModel(LegacyFilter filter, CloudFilterHandler<BooleanToggle> filterHandler, DataTypeContent content, string trueLabel, string falseLabel)
            : base(BooleanToggle.On, BooleanToggle.On, GetInitial(filter.ContentId, content.Filters, BooleanToggle.On), filter, filterHandler, content)
        {
            TrueLabel = trueLabel;
            FalseLabel = falseLabel;
            IsInitialized.Value = true;
        }
        
        /// <summary>
        /// Looks up the filter id in InitialState.BooleanSettings. A null or empty dictionary, or a
        /// missing id, returns defaultValue instead.
        /// </summary>
        private static BooleanToggle GetInitial(Guid id, FilterCollection filters, BooleanToggle defaultValue)
        {
            var filterInitialStateBooleanSettings = filters.InitialState.BooleanSettings;
            if (filterInitialStateBooleanSettings != null &&
                filterInitialStateBooleanSettings.Any() &&
                filters.InitialState.BooleanSettings.TryGetValue(id, out var setting))
                return setting.Value;

            return defaultValue;
        }
        
        protected override bool IsDefaultOrOffValue(BooleanToggle value) => value.HasEqualValues; 
    }

    public struct BooleanToggle : IEquatable<BooleanToggle>
    {
        public bool True;
        public bool False;

        public bool HasEqualValues => True == False;

        public static BooleanToggle On => new BooleanToggle(true, true);
        public static BooleanToggle Off => new BooleanToggle(false, false);

        public BooleanToggle(bool on, bool off)
        {
            True = on;
            False = off;
        }

        /// <summary>
        /// Returns the toggle unchanged when its flags differ. Both matching forms map to On, so
        /// Off.Fixed() gives (true, true).
        /// </summary>
        public BooleanToggle Fixed()
        {
            if (!HasEqualValues)
                return this;

            return On;
        }

        public override string ToString() => String.Format("True: {0}, False: {1}", True, False);

        public bool Equals(BooleanToggle other)
        {
            // Two toggles are equal when their flags match exactly, or when both have matching
            // flags. So Off.Equals(On) is true, while (true, false) equals only itself.
            return True == other.True && False == other.False || HasEqualValues && other.HasEqualValues;
        }
        
        public override bool Equals(object obj)
        {
            if (obj is BooleanToggle value)
                return Equals(value);

            return false;
        }
        
        public override int GetHashCode() => (True.GetHashCode() * 397) ^ False.GetHashCode();
    }
}
