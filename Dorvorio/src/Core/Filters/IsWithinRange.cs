/*
 * Tests whether a float read from a delegate falls inside a range, and the range can follow a
 * range filter model's change events. The test is bypassed, reporting true, while the filter is
 * inactive or the camera shows the Utm or Wellbore view.
 */
using System;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Core.Filters
{
    public class IsWithinRange : IBoolReference
    {
        public Id Id { get; }

        private FloatRange _range;
        private readonly Func<float> _value;

        /// <summary>
        /// Starts false and is set only by the range model's OnChanged handler, so every read
        /// returns true until that event fires.
        /// </summary>
        private bool _valueActive;

        public bool Value
        {
            get
            {
                if (_valueActive == false)
                {
                    return true;
                }

                if (CameraManager.Instance.CurrentViewType == ViewType.Utm ||
                    CameraManager.Instance.CurrentViewType == ViewType.Wellbore)
                {
                    return true;
                }
                // Calls the value delegate on each read, so the result compares the current value
                // against the last range received.
                return _range.Includes(_value.Invoke());
            }
        }

        /// <summary>
        /// Reads the model's CurrentValue once for the starting range, then copies every later
        /// range and active flag that the model reports.
        /// </summary>
        public IsWithinRange(Id id, RangeFilterModel filterModel, Func<float> value) :
            this(id, () => filterModel.CurrentValue, value)
        {
            filterModel.OnChanged += (FloatRange range, bool active) =>
            {
                _range = range;
                _valueActive = active;
            };
        }

        public IsWithinRange(Id id, Func<FloatRange> getRange, Func<float> value)
        {
            Id = id;

            _value = value;

            _range = getRange.Invoke();
        }

        /// <summary>
        /// Replaces only the range; the active flag is left as it was.
        /// </summary>
        public void UpdateCriteria(FloatRange range)
        {
            _range = range;
        }
    }
}
