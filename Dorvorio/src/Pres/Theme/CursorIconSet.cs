using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// Theme asset for the mouse cursor sprites; the scene-init components hold it and hand it to
    /// LocalApplicationSettings.
    /// </summary>
    [CreateAssetMenu(menuName = "Dorrevia/Theme/Assets/Iconsets/Cursors")]
    public class CursorIconSet : ScriptableObject
    {
    }
}
