/*
 * Flat JSON form of a sublayer's settings. The constructor copies an ISubLayerSettings into public
 * fields, turning the content id, data type and render type into strings, sizes into ints and zoom
 * ranges into min/max pairs. ToNiceObject reverses this to build a SubLayerSettings. An older Id
 * field is still accepted as the content id, and ContentId wins when both are present.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Models.DataSourceLayer
{
    public class SubLayerSettingsJson : ISerializable<ISubLayerSettings>
    {
        public string ContentId;
        /// <summary>
        /// The constructor never writes this; ToNiceObject reads it only as a fallback content id.
        /// </summary>
        public string Id;
        public string DataType;
        public string Name;
        public int OrderIndex;
        public bool IsEnabled;
        public float LayerZoomRangeMin;
        public float LayerZoomRangeMax;
        public float Opacity;
        public float Saturation;
        public bool UseGradient;
        public bool UseClusters;
        /// <summary>
        /// Holds the size enum as an int, which ToNiceObject casts back to Size.
        /// </summary>
        public int PointSize;
        public float PointSizeFloat;
        public string PolygonRenderType;
        public float LineThickness;
        public ParamValue Attribute;
        public string ColorAttribute;
        public LabelSettingsJson LabelSettings;

        public SubLayerSettingsJson(ISubLayerSettings source)
        {
            // With a null source only an empty LabelSettings is created, and every other field
            // keeps its default, so the strings stay null.
            if (source == null)
            {
                LabelSettings = new LabelSettingsJson();
                return;
            }

            ContentId = source.ContentId.ToString();
            DataType = source.DataType.ToString();
            Name = source.Name;
            OrderIndex = source.OrderIndex;
            IsEnabled = source.IsEnabled;
            UseClusters = source.UseClusters;
            PointSize = (int)source.PointSize;
            PointSizeFloat = source.PointSizeFloat;
            PolygonRenderType = source.PolygonRenderType.ToString();
            LineThickness = source.LineThickness;

            LayerZoomRangeMin = source.ZoomRange.From;
            LayerZoomRangeMax = source.ZoomRange.To;
            Opacity = source.Opacity;
            Saturation = source.Saturation;
            UseGradient = source.UseGradient;
            // Stores the source's active color attribute.
            Attribute = source.ActiveColorAttribute;
            LabelSettings = new LabelSettingsJson
            {
                IsEnabled = source.LabelSettings.IsEnabled,
                ZoomRangeMin = source.LabelSettings.ZoomRange.From,
                ZoomRangeMax = source.LabelSettings.ZoomRange.To,
                Size = (int)source.LabelSettings.Size,
                PivotAlignment = (int)source.LabelSettings.PivotAlignment,
                Offset = new Vector2Json(source.LabelSettings.Offset),
            };
        }

        public ISubLayerSettings ToNiceObject()
        {
            // Starts empty, is overwritten by Id, then by ContentId. For example, with Id set and
            // ContentId null, Id is used; with both null, Guid.Parse of the empty string throws a
            // FormatException.
            string parsedContentId = string.Empty;
            if (Id != null) // For upgrading with old settings
            {
                parsedContentId = Id;
            }
            if (ContentId != null)
            {
                parsedContentId = ContentId;
            }

            // A JSON document without label settings leaves LabelSettings null, and then null is
            // passed for the labels.
            return new SubLayerSettings(Guid.Parse(parsedContentId),
                DataType.Parse(), Name, OrderIndex, IsEnabled, UseClusters,
                (Size)PointSize, PointSizeFloat, LabelSettings?.ToNiceObject(), new FloatRange(LayerZoomRangeMin, LayerZoomRangeMax), Opacity, Saturation, UseGradient, Attribute)
            {
                PolygonRenderType = EnumExtensions.ParseEnum<Pres.Factories.PolygonRenderType>(PolygonRenderType, Pres.Factories.PolygonRenderType.Fill),
                LineThickness = LineThickness,
            };
        }
    }
}
