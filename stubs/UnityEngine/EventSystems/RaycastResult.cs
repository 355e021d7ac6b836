// Plain stand-in for Unity's UnityEngine.EventSystems.RaycastResult (no geometry: just the object hit).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
