/*
 * Line map object for fault boundaries: it fixes DataType to FaultBoundaryLine, reports LoopLine
 * as false and overrides CheckDependencies with an empty body.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;


namespace Dorvorio.Pres.MapObjects
{
    public class FaultBoundary : AbstractLineMapObject
    {
        #region Override Fields
        
        public override DataType DataType { get; } = DataType.FaultBoundaryLine;
        public override Action OnPropertiesUpdated { get; set; }
        public override bool LoopLine => false;

        #endregion
        
        public FaultBoundary(Feature faultBoundary, SubLayer layer) : base(faultBoundary, layer) { }

        protected override void CheckDependencies() { }
    }
}
