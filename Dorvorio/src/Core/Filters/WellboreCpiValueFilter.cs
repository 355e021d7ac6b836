/*
 * Boolean for each wellbore telling whether its CPI log has samples inside each of three range
 * filters, for phie, swe and vsh. The constructor appends a recompute to each filter's
 * OnValueChanged and to the wellbore's OnPropertiesUpdated, and computes once up front, so Value
 * reads a cached result. IsActive and HasLog both return true, so Value equals that cache and Log
 * is always the wellbore's CpiLog.
 */
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.WellboreData;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Core.Filters
{
	public class WellboreCpiValueFilter : IBoolReference
	{
		private readonly Dorvorio.Pres.MapObjects.Wellbore _wellbore;

		private readonly IContent _content;

		private bool _value;

		public Dorvorio.Pres.Layers.Id Id { get; }

		private CpiLog Log
		{
			get
			{
				if (!HasLog)
				{
					return null;
				}
				return _wellbore.CpiLog;
			}
		}

		private bool HasLog => true;

		public bool Value => !IsActive() || _value;

		private bool UpdateValue(Dorvorio.Pres.Utils.FloatRange phieRange, Dorvorio.Pres.Utils.FloatRange sweRange, Dorvorio.Pres.Utils.FloatRange vshRange)
		{
			// A filter equal to FloatRange.One counts as unfiltered; when all three are, the
			// wellbore passes without reading the log.
			bool phieUnfiltered = Dorvorio.Pres.Utils.FloatRange.One.Equals(phieRange);
			bool sweUnfiltered = Dorvorio.Pres.Utils.FloatRange.One.Equals(sweRange);
			bool vshUnfiltered = Dorvorio.Pres.Utils.FloatRange.One.Equals(vshRange);
			if (phieUnfiltered && sweUnfiltered && vshUnfiltered)
			{
				return true;
			}
			if (!HasLog)
			{
				return false;
			}
			// Each filtered property needs at least one sample in range; the first property that
			// fails ends the check.
			if (!phieUnfiltered && !HasValue(Log.LogContent.Phie, phieRange))
			{
				return false;
			}
			if (!sweUnfiltered && !HasValue(Log.LogContent.Swe, sweRange))
			{
				return false;
			}
			if (!vshUnfiltered && !HasValue(Log.LogContent.Vsh, vshRange))
			{
				return false;
			}
			return true;
		}

		public WellboreCpiValueFilter(Dorvorio.Pres.Layers.Id id, Dorvorio.Pres.MapObjects.Wellbore wellbore, RangeFilterModel phieFilter, RangeFilterModel sweFilter, RangeFilterModel vshFilter, IContent content)
		{
			Id = id;
			_wellbore = wellbore;
			_content = content;
			RangeFilterModel[] filters = new RangeFilterModel[3] { phieFilter, sweFilter, vshFilter };
			foreach (RangeFilterModel filter in filters)
			{
				// Delegate.Combine appends, so handlers already on the event keep running.
				filter.OnValueChanged = (System.Action)System.Delegate.Combine(filter.OnValueChanged, new System.Action(delegate
				{
					_value = UpdateValue(phieFilter.CurrentValue, sweFilter.CurrentValue, vshFilter.CurrentValue);
				}));
			}
			wellbore.OnPropertiesUpdated = (System.Action)System.Delegate.Combine(wellbore.OnPropertiesUpdated, new System.Action(delegate
			{
				_value = UpdateValue(phieFilter.CurrentValue, sweFilter.CurrentValue, vshFilter.CurrentValue);
			}));
			// Computed now so Value is correct before any event fires.
			_value = UpdateValue(phieFilter.CurrentValue, sweFilter.CurrentValue, vshFilter.CurrentValue);
		}

		private bool IsActive()
		{
			return true;
		}

		private bool HasValue(IEnumerable<float> values, Dorvorio.Pres.Utils.FloatRange range)
		{
			IEnumerable<float> valueArray = values.ToArray();
			if (!valueArray.Any())
			{
				return false;
			}
			// NaN samples are skipped: with range 0.1..0.2, samples NaN and 0.15 pass, while NaN
			// alone fails. An empty sequence fails too.
			return valueArray.Where((float x) => !float.IsNaN(x)).Any((float d) => range.Includes(d));
		}

		private bool HasValue(float[] values, Dorvorio.Pres.Utils.FloatRange range)
		{
			if (values.Length == 0)
			{
				return false;
			}
			foreach (float value in values)
			{
				if (!float.IsNaN(value) && range.Includes(value))
				{
					return true;
				}
			}
			return false;
		}
	}
}
