using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public static class MapTools
    {
        /// <summary>
        /// The ground area a top-down camera sees, in world x/z: Top and Bottom are the largest and
        /// smallest z, Left and Right the smallest and largest x.
        /// </summary>
        public static RectBounds GetCameraEdges(Camera camera)
        {
            var a = camera.ScreenToWorldPoint(new Vector3(0, 0, camera.nearClipPlane));
            var b = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, camera.nearClipPlane));

            return new RectBounds(Mathf.Max(a.z, b.z), Mathf.Min(a.x, b.x), Mathf.Min(a.z, b.z), Mathf.Max(a.x, b.x));
        }
    }
}
