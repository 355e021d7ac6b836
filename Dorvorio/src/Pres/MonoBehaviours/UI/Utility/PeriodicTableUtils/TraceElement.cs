/*
 * Holds one periodic table entry's fixed data and exposes it as a plot item of trace element type.
 * Equality and hashing use only the atomic number, so separate instances with the same number act
 * as one key in dictionaries and set operations. The constructors are internal, so entries can
 * only be created inside this assembly.
 */
using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    public class TraceElement : IEquatable<TraceElement>, IElement, IPlotItem
    {
        public int Number { get; }
        public string Symbol { get; }
        public string Name { get; }
        public Block Block { get; }
        public int Period { get; }
        public int Group { get; }
        /// <summary>
        /// Group 0 means the entry has no group, and ShowSpecs prints it as "none".
        /// </summary>
        public bool HasGroup => Group > 0;
        public PeriodicTableUtils.Category Category { get; }
        public Color Color { get; }
        public PlotItemType ItemType => PlotItemType.TraceElement;

        /// <summary>
        /// Takes a mass value and passes all other values to the main constructor; no mass is kept.
        /// </summary>
        internal TraceElement(int number, string symbol, string name, float mass,
            int group, int period, Category category, Block block, Color cpkColor) : this(number, symbol, name, group,
            period, category, block, cpkColor)
        {
        }

        internal TraceElement(int number, string symbol, string name, int group, int period,
            Category category, Block block, Color cpkColor)
        {
            Number = number;
            Symbol = symbol;
            Name = name;
            Group = group;
            Period = period;
            Block = block;
            Category = category;
            Color = cpkColor;
        }

        public bool Equals(TraceElement other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Only Number is compared, so two entries with the same number are equal even if the
            // other fields differ.
            return Number == other.Number;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact runtime type, so an instance of a derived type is never equal to
            // a base instance through this overload.
            if (obj.GetType() != GetType())
                return false;

            return Equals((TraceElement) obj);
        }

        public override int GetHashCode()
        {
            // Matches Equals: equal numbers give equal hashes.
            return Number;
        }

        public override string ToString()
        {
            return $"{Symbol}: {Name}";
        }
    }
}
