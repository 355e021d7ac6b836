/*
 * Pairs a sub-layer with its data source and gives the pair value equality: two items are equal
 * when both their data sources and their layers are equal. This lets the pair serve as a key in
 * hashed collections or lookups.
 */
using System;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class SubLayerItem : IEquatable<SubLayerItem>
    {
        /// <summary>
        /// The hash depends on these public fields, so changing either one while the item is a key
        /// in a hashed collection leaves it unfindable.
        /// </summary>
        public IEditableDataSource DataSource;
        public IEditableSublayer Layer;

        public SubLayerItem(IEditableSublayer layer, IEditableDataSource dataSource)
        {
            Layer = layer;
            DataSource = dataSource;
        }

        public bool Equals(SubLayerItem other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals treats two nulls as equal, so items with null parts can
            // still match.
            var c1 = Equals(DataSource, other.DataSource);
            var c2 = Equals(Layer, other.Layer);

            return c1 && c2;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a derived instance never equals a base one.
            if (obj.GetType() != GetType()) return false;

            return Equals((SubLayerItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null parts contribute 0, and unchecked lets the multiplication wrap on overflow.
                // For example, hashes 1 and 2 give 397 ^ 2 = 399.
                return (DataSource != null ? DataSource.GetHashCode() : 0) * 397 ^ (Layer != null ? Layer.GetHashCode() : 0);
            }
        }
    }
}
