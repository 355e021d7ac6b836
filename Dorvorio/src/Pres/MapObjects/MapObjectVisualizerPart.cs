/*
 * Wraps the renderer on a visualizer part, fetching it once and caching it, and either sets a
 * clamped alpha value in its property block or clears the block.
 */
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
	public abstract class MapObjectVisualizerPart : MonoBehaviour
	{
		private Renderer _renderer;
		public Renderer Renderer => _renderer ?? (_renderer = GetComponent<Renderer>());

		public void AssignMaterial(Material material)
		{
			Renderer.material = material;
		}

		public void UpdateMaterialPropertyBlock(bool reset, string alphaKey, float alpha)
		{
			if (!reset)
			{
				// The existing block is read first so that other overrides survive. An alpha of
				// 1.4 is stored as 1.
				var mpb = new MaterialPropertyBlock();
				Renderer.GetPropertyBlock(mpb);
					
				mpb.SetFloat(alphaKey, Mathf.Clamp(alpha, 0, 1));
				Renderer.SetPropertyBlock(mpb);
			}
			else
			{
				Renderer.SetPropertyBlock(null);
			}
		}
	}
}
