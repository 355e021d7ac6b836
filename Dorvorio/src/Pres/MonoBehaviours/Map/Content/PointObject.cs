/*
 * A map point part whose Icon setter extracts the sprite's region from its sprite sheet into a
 * texture and assigns it to the material's icon slot.
 */
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using Mapbox.Unity.MeshGeneration.Factories;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class PointObject : MapObjectVisualizerPart
    {
        /// <summary>
        /// This is the shader texture property that the Icon setter writes to.
        /// </summary>
        private const string _textureKey = "_icon";

        public UnityEngine.Sprite Icon
        {
            set => Renderer.material.SetTexture(
                _textureKey, GameObjectExtensions.GenerateSubTextureFromSpriteSheet(value));
        }
    }
}
