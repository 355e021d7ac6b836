/*
 * Polygon map object tagged with DataType.SurveyArea; beyond that and a plain settable
 * OnPropertiesUpdated, it adds nothing to AbstractPolygonMapObject's handling of the feature.
 */
using System;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using GeoJSON.Net.Feature;
using Dorvorio.IO.utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;


namespace Dorvorio.Pres.MapObjects
{
    public class SurveyArea : AbstractPolygonMapObject
    {
        public override Action OnPropertiesUpdated { get; set; }
        public override DataType DataType { get; } = DataType.SurveyArea;


        public SurveyArea(Feature f, SubLayer layer) : base(f, layer)
        {
        }
    }
}
