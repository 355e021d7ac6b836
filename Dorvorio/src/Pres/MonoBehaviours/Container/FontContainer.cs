/*
 * Holds a single Inspector-assigned Font, grouped under a wellbore-font header.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    public class FontContainer : MonoBehaviour
    {
        [Header("NPD Wellbore Font:")]
        public Font vGeoWlbFont;
    }
}
