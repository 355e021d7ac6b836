/*
 * Cycles RenderSettings.skybox through the listed materials each time M is pressed while Left
 * Shift is held, wrapping after the last entry.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.Temp
{
	public class ChangeSkyboxMaterial : MonoBehaviour
	{
		public List<Material> SkyboxMaterials;
        
		private int currentSkybox = 0;

		[UsedImplicitly]
		void Update()
		{
			if (UnityEngine.Input.GetKey(KeyCode.LeftShift) && UnityEngine.Input.GetKeyDown(KeyCode.M))
			{
				LoopSkyboxes();
			}
		}

		void LoopSkyboxes()
		{
			// The index starts at 0, so the first press selects index 1; with three materials the
			// sequence runs 1, 2, 0, 1.
			currentSkybox++;
			if (currentSkybox > SkyboxMaterials.Count - 1)
			{
				currentSkybox = 0;
			}

			// Index 0 puts the UTM camera on solid colour clearing, so its material is assigned
			// but not drawn. Every other index clears to the skybox.
			if (currentSkybox == 0)
			{
				CameraManager.Instance.UtmCamera.Camera.clearFlags = CameraClearFlags.SolidColor;
			}
			else
			{
				CameraManager.Instance.UtmCamera.Camera.clearFlags = CameraClearFlags.Skybox;
			}

			RenderSettings.skybox = SkyboxMaterials[currentSkybox];
		}
	}
}
