using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// The map's part of a theme: label fonts, cluster colours and the theme's own map setup,
    /// which is used when the user has picked none.
    /// </summary>
    public interface IMapStyle
    {
        MapSetup ThemeMapSetup { get; }
        TMP_FontAsset RegularLabelFont { get; }
        TMP_FontAsset BoldLabelFont { get; }
        Color ClusterLabelColor { get; }
        Color ClusterFillColor { get; }
        Color ClusterOutlineColor { get; }
    }
}
