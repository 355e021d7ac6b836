using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
    /// <summary>
    /// Represents a size-normalized version of <see cref="MapObject"/>s geometry.
    /// This allows use in UI Sprites to display a top-down view of the geometry.
    /// </summary>
    public class NormalizedGeometry
    {
        /// <summary>The normalized points used to construct the geometry.</summary>
        public Vector2[] Points { get; }

        /// <summary>The aspect ratio of the shape.</summary>
        public float AspectRatio { get; }

        /// <summary>Creates a new NormalizedGeometry object with given geo points and bounding box.</summary>
        /// <param name="latLongPts">The original points in Mapbox latitude-longitude format.</param>
        /// <param name="geoBoundingBox">The bounding box to use to convert the geo points to.</param>
        public NormalizedGeometry(IEnumerable<Vector2d> latLongPts, Rect geoBoundingBox)
        {
            // Each axis is remapped onto FloatRange.One on its own, stretching the shape to fill
            // the range; AspectRatio carries the real proportions.
            var fromRange = new FloatRange(geoBoundingBox.xMin, geoBoundingBox.xMax);
            var fromYRange = new FloatRange(geoBoundingBox.yMin, geoBoundingBox.yMax);
            Points = latLongPts.Select(pt =>
            {
                float remapX =
                    fromRange.RemapFloatRange(FloatRange.One, (float)pt.x);

                float remapY =
                    fromYRange.RemapFloatRange(FloatRange.One, (float)pt.y);
                
                return new Vector2(remapX,remapY);
            }).ToArray();

            // Scales longitude spans down with latitude. At the equator the factor is 1; at 60° it
            // is 1 - (60/90) * 0.5 ≈ 0.667; at the poles it is 0.5.
            float aspectRatio1 = 1-((Mathf.Abs(geoBoundingBox.center.y) / 90) *0.5f);
            
            // Example: a box 2° wide and 1° tall centred at 60° gives 2 / 1 * 0.667 ≈ 1.33. Zero
            // height gives Infinity, or NaN when the width is also zero.
            AspectRatio = geoBoundingBox.width / geoBoundingBox.height * aspectRatio1;
        }
    }
}
