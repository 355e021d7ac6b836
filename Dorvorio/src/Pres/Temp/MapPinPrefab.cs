using UnityEngine;

namespace Dorvorio.Pres.Temp
{
    /// <summary>
    /// Marker prefab for a custom pin on the 2D map, the flat counterpart of GlobePinPrefab.
    /// </summary>
    public class MapPinPrefab : MonoBehaviour
    {
    }
}
