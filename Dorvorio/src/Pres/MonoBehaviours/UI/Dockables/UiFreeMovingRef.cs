using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// Stored form of a panel floating outside the dock: what it is, its content parameters and
    /// where it stood.
    /// </summary>
    public class UiFreeMovingRef
    {
        /// <summary>
        /// Screen position and size of a floating panel. A zero size marks a setting that was
        /// never stored, so the panel is placed automatically instead.
        /// </summary>
        public struct Settings
        {
            public Vector2 Size;
            public Vector3 Position;

            public bool IsValid => Size.x > 0 && Size.y > 0;
        }

        public UiManager.UiSectionRef Type { get; set; }
        public string[] Params { get; set; }
        public Settings FreeMovingSetting { get; set; }

        public UiFreeMovingRef()
        {
        }

        public UiFreeMovingRef(UiManager.UiSectionRef type, string[] parameters, Vector2 size, Vector3 position)
        {
            Type = type;
            Params = parameters ?? new string[0];
            FreeMovingSetting = new Settings { Size = size, Position = position };
        }
    }
}
