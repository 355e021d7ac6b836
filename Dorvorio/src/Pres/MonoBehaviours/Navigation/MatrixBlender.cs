/*
 * Blends a camera's projection matrix toward a target by linearly interpolating all 16 elements
 * once per frame, snapping to the target when the duration ends.
 */
using System.Collections;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Dorvorio.Pres.MonoBehaviours.Navigation
{
    [RequireComponent(typeof(Camera))]
    public class MatrixBlender : MonoBehaviour {
        private Camera camera;

        public void Start()
        {
            camera = GetComponent<Camera>();
        }
    
    
        /// <summary>
        /// Interpolates element-wise, e.g. with time 0.25 an element going from 2 to 6 becomes 3.
        /// </summary>
        public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
        {
            Matrix4x4 ret = new Matrix4x4();
            for (int i = 0; i < 16; i++)
                ret[i] = Mathf.Lerp(from[i], to[i], time);
            return ret;
        }

        IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration)
        {
            float startTime = Time.time;
            while (Time.time - startTime < duration)
            {
                camera.projectionMatrix = MatrixLerp(src, dest, (Time.time - startTime) / duration);
                yield return 1;
            }
            camera.projectionMatrix = dest;
        }

        /// <summary>
        /// Stops any running blend first so only one coroutine writes the projection matrix, and
        /// starts from the matrix currently applied.
        /// </summary>
        public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
        {
            StopAllCoroutines();
            return StartCoroutine(LerpFromTo(camera.projectionMatrix, targetMatrix, duration));
        }
    }
}
