using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Models.Tags;
using Dorvorio.Pres.MonoBehaviours.Navigation;

namespace Dorvorio.Models.ApplicationSettings.Navigation
{
    /// <summary>
    /// JSON form of a camera state: view, position, rotation, tilt, zoom, year, and in the well
    /// view the wells shown with their settings.
    /// </summary>
    public class NavigationPropertiesJson : ISerializable<NavigationProperties>
    {
        public string ViewType;
        public Vector3Json Position;
        public float Rotation;
        public float Tilt;
        public float Zoom;
        public int Year;
        public MapObjectIdentifierJson[] MapObjectIdentifiers;
        public WellViewPreferencesJson WellViewSettings;

        public NavigationPropertiesJson()
        {
        }

        /// <summary>
        /// A null source is stored as an empty record, which reads back as null.
        /// </summary>
        public NavigationPropertiesJson(NavigationProperties source)
        {
            if (source == null)
                return;

            ViewType = source.ViewType.ToString();
            Position = new Vector3Json(source.Position);
            Rotation = source.Rotation;
            Tilt = source.Tilt;
            Zoom = source.Zoom;
            Year = source.Year;
            MapObjectIdentifiers = source.MapObjectIdentifiers?.Select(m => new MapObjectIdentifierJson(m)).ToArray();
            WellViewSettings = source.WellViewSettings == null ? null : new WellViewPreferencesJson(source.WellViewSettings);
        }

        public NavigationProperties ToNiceObject()
        {
            if (Position == null)
                return null;

            return new NavigationProperties(
                ViewType.ParseEnum(Pres.MonoBehaviours.Navigation.ViewType.Map),
                Position.ToNiceObject(),
                Rotation,
                Tilt,
                Zoom,
                Year,
                MapObjectIdentifiers?.Select(m => m.ToNiceObject()).ToArray(),
                WellViewSettings?.ToNiceObject());
        }
    }
}
