/*
 * Wraps another point transformation: each Transform call is passed with the same arguments to the
 * wrapped one inside Timed.Value under a fixed label, and Timed.Value's result is returned.
 */
using UnityEngine;

namespace Dorvorio.Pres.Utils.PointTransformations
{
	public class TimedPointTransformation : IPointTransformation
	{
		private readonly IPointTransformation _wrapped;

		public TimedPointTransformation(IPointTransformation wrapped)
		{
			_wrapped = wrapped;
		}

		public Vector3[] Transform(Vector3[] points, string geodeticDatum, int utmZone)
			=> Timed.Value("IPointTransformation.Transform(...)", () => _wrapped.Transform(points, geodeticDatum, utmZone));
	}
}
