// Plain stand-in for the Unity engine: UnityEngine.Camera as plain values the player sets, with the real
// screen/world formulas for an orthographic or perspective camera. Nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private Matrix4x4? _projection;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        /// <summary>
        /// Always the full screen size, since this stub has no viewport rect; in Unity it follows
        /// the camera's rect.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>
        /// Read-only here, while Unity also lets aspect be set to override the screen ratio.
        /// </summary>
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        /// <summary>The enabled camera tagged "MainCamera" on an active scene object.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTagMain());

        private bool CompareTagMain() => gameObject.tag == "MainCamera";

        public Matrix4x4 projectionMatrix
        {
            get => _projection ?? (orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => _projection = value;
        }

        private float HalfHeightAt(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        /// <summary>Screen pixels (z: distance along the view) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var ndcX = position.x / pixelWidth * 2f - 1f;
            var ndcY = position.y / pixelHeight * 2f - 1f;
            var half = HalfHeightAt(position.z);
            var local = new Vector3(ndcX * half * aspect, ndcY * half, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfHeightAt(local.z);
            if (half == 0f) return new Vector3(0f, 0f, local.z);
            var ndcX = local.x / (half * aspect);
            var ndcY = local.y / half;
            return new Vector3((ndcX + 1f) / 2f * pixelWidth, (ndcY + 1f) / 2f * pixelHeight, local.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var s = WorldToScreenPoint(position);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Ray ScreenPointToRay(Vector3 position)
        {
            var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return orthographic
                ? new Ray(near, transform.forward)
                : new Ray(near, ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f)) - near);
        }
    }

    /// <summary>
    /// Only Skybox and SolidColor exist here; Unity also has Depth (3) and Nothing (4).
    /// </summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }
}
