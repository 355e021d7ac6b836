/*
 * Builds orthographic and perspective projection matrices from the screen aspect and the public
 * settings. It asks the required MatrixBlender on the same object to blend the camera's projection
 * toward one of them. Start must run before ToggleOrtho, since Start fills perspective and
 * blender.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation {
    [RequireComponent(typeof(MatrixBlender))]
    public class PerspectiveSwitcher : MonoBehaviour {
        public Camera CameraToUse;
        
        public float fov = 60.0f;
        public float near = 0.3f;
        public float far = 1000f;
        public float orthographicSize = 50.0f;

        public Matrix4x4 ortho;
        public Matrix4x4 perspective;
        float aspect;
        MatrixBlender blender;
        public bool orthoOn;

        public void Start () {
            aspect = (float)Screen.width / Screen.height;

            // The ortho half-width is orthographicSize times aspect, so 50 at 16:9 spans about
            // ±88.9 horizontally and ±50 vertically.
            ortho = Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, near, far);
            perspective = Matrix4x4.Perspective(fov, aspect, near, far);

            orthoOn = true;
            blender = GetComponent<MatrixBlender>();
        }

        public void UpdateZoom() {
            aspect = (float)Screen.width / Screen.height;

            ortho = Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, near, far);

            // Applies the rebuilt orthographic matrix at once with no blending; the perspective
            // matrix is not rebuilt here.
            CameraToUse.projectionMatrix = ortho;
            
            
            
            orthoOn = true;
            blender = GetComponent<MatrixBlender>();
        }

        public void ToggleOrtho(bool value, Matrix4x4 matrix) {
            var blendTo = perspective;
            // true blends to the given matrix and false to the stored perspective matrix, in both
            // cases over 0.2 seconds.
            if(value) blendTo = matrix;

            // tell our blender to blend to some matrix to animate this
            blender.BlendToMatrix (blendTo, 0.2f);
        }
    }
}
