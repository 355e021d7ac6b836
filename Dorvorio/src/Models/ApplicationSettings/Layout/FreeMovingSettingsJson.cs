using Dorvorio.IO.Serialization;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;

namespace Dorvorio.Models.ApplicationSettings.Layout
{
    /// <summary>
    /// JSON form of a floating panel's position and size.
    /// </summary>
    public class FreeMovingSettingsJson : ISerializable<UiFreeMovingRef.Settings>
    {
        public Vector2Json Size;
        public Vector3Json Position;

        public FreeMovingSettingsJson()
        {
        }

        public FreeMovingSettingsJson(UiFreeMovingRef.Settings source)
        {
            Size = new Vector2Json(source.Size);
            Position = new Vector3Json(source.Position);
        }

        /// <summary>
        /// A record without values gives the zero size that marks a setting never stored.
        /// </summary>
        public UiFreeMovingRef.Settings ToNiceObject()
        {
            return new UiFreeMovingRef.Settings
            {
                Size = Size?.ToNiceObject() ?? default,
                Position = Position?.ToNiceObject() ?? default
            };
        }
    }
}
