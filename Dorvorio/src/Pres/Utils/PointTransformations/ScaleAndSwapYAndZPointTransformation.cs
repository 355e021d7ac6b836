/*
 * Passes each point through ScaledTo with the stored scale and then through ToVector3xzy,
 * returning a new array in the input order.
 */
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Utils.PointTransformations
{
    public class ScaleAndSwapYAndZPointTransformation : IPointTransformation
    {
        private readonly Vector3 _scale;

        public ScaleAndSwapYAndZPointTransformation(Vector3 scale)
        {
            _scale = scale;
        }

        public Vector3[] Transform(Vector3[] points, string geodeticDatum, int utmZone) => points
            .Select(point => point.ScaledTo(_scale))
            .Select(point => point.ToVector3xzy())
            .ToArray()
            ;
    }
}
