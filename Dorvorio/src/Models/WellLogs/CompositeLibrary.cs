/*
 * Fixed table of nine composite log curves, each pairing a CompositeLog key with a display name, a
 * track colour and a plot item type; ParseBySymbol finds an entry by its Symbol.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// The composite log curves the well view knows, with their display names and track colours.
    /// </summary>
    public static class CompositeLibrary
    {
        /// <summary>
        /// Entries appear in this order to anyone enumerating All; only the gamma ray entry has a
        /// plot item type other than None.
        /// </summary>
        public static readonly CompositeItem[] All =
        {
            new(CompositeLog.GammaRayKey, "Gamma ray", new Color(0f, 0.6f, 0f), PlotItemType.Gamma),
            new(CompositeLog.CaliperKey, "Caliper", Color.black, PlotItemType.None),
            new(CompositeLog.DensityKey, "Bulk density", Color.red, PlotItemType.None),
            new(CompositeLog.NeutronKey, "Neutron porosity", Color.blue, PlotItemType.None),
            new(CompositeLog.SonicKey, "Sonic", Color.magenta, PlotItemType.None),
            new(CompositeLog.DeepResistivityKey, "Deep resistivity", new Color(0.8f, 0f, 0f), PlotItemType.None),
            new(CompositeLog.RMEDKey, "Medium resistivity", new Color(1f, 0.5f, 0f), PlotItemType.None),
            new(CompositeLog.RSHAKey, "Shallow resistivity", new Color(0.6f, 0.3f, 0f), PlotItemType.None),
            new(CompositeLog.RMICKey, "Micro resistivity", new Color(0.5f, 0f, 0.5f), PlotItemType.None),
        };

        /// <summary>
        /// Case-insensitive; returns null for an unknown mnemonic.
        /// </summary>
        public static CompositeItem ParseBySymbol(string symbol)
        {
            // Returns the first match, so of two entries whose symbols differ only in case the
            // earlier wins; a null symbol matches only an entry whose Symbol is null.
            return All.FirstOrDefault(i => string.Equals(i.Symbol, symbol, StringComparison.OrdinalIgnoreCase));
        }
    }
}
