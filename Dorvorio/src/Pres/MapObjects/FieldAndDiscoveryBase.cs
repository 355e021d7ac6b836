/*
 * Abstract polygon base that stores a hydrocarbon type handed in by the subclass and leaves each
 * subclass to say through IsField whether it is a field.
 */
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MapObjects.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
    public abstract class FieldAndDiscoveryBase : AbstractPolygonMapObject
    {
        #region Public Variables

        public string HcType { get; }
        public abstract bool IsField { get; }

        #endregion

        protected FieldAndDiscoveryBase(Feature feature, SubLayer layer, string hcType) : base(feature, layer)
        {
            HcType = hcType;
        }
    }
}
