/*
 * Wraps a raw wellpath as a map point built from a GeoJSON feature, taking its content id and type
 * from the feature's Id and ContentType properties.
 */
using System;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;
using GPoint=GeoJSON.Net.Geometry.Point;

namespace Dorvorio.Models.Wellpath
{
    public class WellpathPres : PointObject, IWellpathPres, IContentModel
    {
        public string ContentType { get; }
        public Guid ContentId { get;  }
        public IWellpathRaw Data { get; set; }

        public WellpathPres(GeoJSON.Net.Feature.Feature meta, IWellpathRaw data) : base(meta.Geometry as GPoint)
        {
            // Guid.Parse throws when Id is not a GUID.
            ContentId = Guid.Parse(meta.Properties["Id"].ToString());
            ContentType = meta.Properties["ContentType"].ToString();
            Data = data;
       }
    }
}
