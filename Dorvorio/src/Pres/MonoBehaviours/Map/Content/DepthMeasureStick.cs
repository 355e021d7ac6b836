/*
 * Builds a depth-colored measuring stick, with one color table feeding both a generated
 * water-depth texture and the stick mesh that go to this object's renderer and mesh filter.
 */
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    /// <summary>	  
    /// A measure stick for water depth, painted with water colors	  
    /// </summary>	  
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class DepthMeasureStick : MonoBehaviour
    {
        public void Init(int thickness)
        {
            // Uses a uniform 0.01 scale when none is given.
            Init(thickness, Vector3.one * .01f);
        }

        public void Init(int thickness, Vector3 scale)
        {
            var material = MaterialFactory.Standard();
            // The same table instance is passed to both the texture and the mesh builder.
            var colorTable = new ColorTable(0, 200);

            material.mainTexture = new WaterDepthColors(colorTable).Texture();

            GetComponent<MeshRenderer>().material = material;
            GetComponent<MeshFilter>().mesh = new DepthMeasureStickMesh(colorTable, thickness, scale).AsUnityMesh();
        }
    }
}
