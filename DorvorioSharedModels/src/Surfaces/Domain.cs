/*
 * Surface domain values, marked Serializable, where the default zero value is Unknown.
 */
using System;

namespace Dorvorio.Shared.Models.Surfaces
{
    [Serializable]
    public enum Domain
    {
        Unknown,
        Meter,
        Feet,
        Millisecond,
        TimeSeries
    }
}
