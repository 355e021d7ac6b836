/*
 * Holds an immutable camera state (view type, position, rotation, tilt, zoom, year) plus mutable
 * well view data, used to restore or switch navigation and to describe a saved view in text. The
 * shared Default is the map at the origin, and Current snapshots the active handler's state.
 */
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation
{
    public class NavigationProperties
    {
        public Vector3   Position { get; }
        public float     Rotation { get; }
        public float     Tilt     { get; }
        public float     Zoom     { get; }
        public int       Year     { get; }
        public ViewType ViewType { get; }
        public MapObjectIdentifier[] MapObjectIdentifiers { get; set; }
        public WellViewPreferences WellViewSettings { get; set; }

        public static readonly NavigationProperties Default = new NavigationProperties(ViewType.Map, Vector3.zero);
        public static NavigationProperties Current => CameraManager.Instance.ActiveCamera.GetCurrentState();

        /// <summary>
        /// Rotation and tilt are set to 0 and year stays 0.
        /// </summary>
        public NavigationProperties(ViewType viewType, Vector3 position, float zoom = 0) : this(viewType, position, 0, 0, zoom)
        {
        }

        public NavigationProperties(ViewType viewType,
                                    Vector3 position,
                                    float   rotation,
                                    float   tilt,
                                    float   zoom,
                                    int     year = 0,
                                    MapObjectIdentifier[] mapObjectIdentifiers = null,
                                    WellViewPreferences   wellViewSettings = null)
        {
            ViewType = viewType;
            Position = position;
            Rotation = rotation;
            Tilt     = tilt;
            Zoom     = zoom;
            Year     = year;
            MapObjectIdentifiers = mapObjectIdentifiers;
            WellViewSettings = wellViewSettings;
            // The passed well view settings object is modified in place, so its wellbore
            // identifiers match the ones stored here.
            if (wellViewSettings != null)
                wellViewSettings.WellboreIdentifiers = mapObjectIdentifiers;
        }

        /// <summary>
        /// Well views show "Empty well-view" with no identifiers, the count when there are more
        /// than 2, e.g. "3 wells", and otherwise the joined names; any other view shows the
        /// position converted to lat/long with 3 decimals.
        /// </summary>
        public string ShortSummary()
        {
            const int maxItemDisplayCount = 2;
            if (ViewType == ViewType.Wellbore)
            {
                if (!MapObjectIdentifiers.HasContent())
                {
                    return "Empty well-view";
                }
                
                if(MapObjectIdentifiers.Length > maxItemDisplayCount)
                    return $"{MapObjectIdentifiers.Length} wells";
                
                return string.Join(", ", MapObjectIdentifiers.Select(m => m.NameRef));
            }

            var latlon = MapManager.Instance.WorldToGeoPosition(Position);
            return $"Lat: {latlon.x.FormatComma(3)}, Long: {latlon.y.FormatComma(3)}";
        }
    }
}
