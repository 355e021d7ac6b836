/*
 * Serializable pair of an icon GameObject and an array of its Image parts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    [System.Serializable]
    public struct CombinedIcon
    {
        public GameObject Icon;
        public Image[] GraphicParts;
    }
}
