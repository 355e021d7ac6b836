/*
 * A named, colored welltop that spans a depth range given as a FloatRange.
 */
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    public interface IWelltop
    {
        string Name { get; }
        Color Color { get; }
        FloatRange DepthRange { get; }
    }
}
