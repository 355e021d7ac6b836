/*
 * Holds Inspector-assigned textures: three loading icons under a Mapbox header, plus one texture
 * for a dotted line renderer.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    public class ImageContainer : MonoBehaviour
    {
        [Header("Mapbox:")]
        public Texture2D LoadingIconOne;
        public Texture2D LoadingIconTwo;
        public Texture2D LoadingIconClean;

        [Header("World sprites:")]
        public Texture2D DottedLineRendererTex;
    }
}
