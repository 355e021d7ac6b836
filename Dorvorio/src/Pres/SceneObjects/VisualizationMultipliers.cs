using UnityEngine;

namespace Dorvorio.Pres.SceneObjects
{
	/// <summary>
	/// Scale constants shared by scene objects; changing one shifts every object placed with it.
	/// </summary>
	public class VisualizationMultipliers : MonoBehaviour
	{
		/// <summary>
		/// Scaled radius of the earth.
		/// </summary>
		public const float Radius = 6.41f;

		/// <summary>
		/// Scaled circumference of the earth.
		/// </summary>
		public const float Circumference = 40.075f;

		/// <summary>
		/// Multiplier used to scale world objects so they render with accurate translations.
		/// </summary>
		public const float ScaleMultiplier = 159.7f;

		/// <summary>
		/// The speed camera interpolation betweens two points.
		/// </summary>
		public const float CameraAnimationSpeed = 2f;
	}
}
