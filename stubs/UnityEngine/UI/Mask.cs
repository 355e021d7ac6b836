// Plain stand-in for Unity UI's Mask and RectMask2D: values only, nothing is clipped.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }

    public class RectMask2D : UIBehaviour
    {
    }
}
