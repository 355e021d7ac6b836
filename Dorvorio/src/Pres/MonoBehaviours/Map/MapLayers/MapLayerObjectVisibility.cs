using System;
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapLayers
{
    /// <summary>	  
    /// Manages visibility settings for map objects
    /// </summary>	 
    public static class MapLayerObjectVisibility
    {
        /// <summary>
        /// Subscribers are only notified; they must read CanShow again to get the new filter.
        /// </summary>
        public static event Action VisibilityFilterChanged;
        /// <summary>
        /// Visible and NotVisible build a new delegate on every read, so compare filters by
        /// behaviour, not by reference.
        /// </summary>
        public static Func<MapObject, bool> All = obj => true;
        public static Func<MapObject, bool> Visible => obj => obj.CanGetVisualizer;
        public static Func<MapObject, bool> NotVisible => obj => !obj.CanGetVisualizer;

        private static Func<MapObject, bool> _canShow;

        /// <summary>	  
        /// Filter currently applied
        /// </summary>	 
        public static Func<MapObject, bool> CanShow
        {
            get => _canShow;
            // Every assignment raises VisibilityFilterChanged, even when the same filter is set
            // again.
            private set
            {
                _canShow = value;
                VisibilityFilterChanged?.Invoke();
            }
        }

        /// <summary>
        /// Runs ShowAll so CanShow is never null before the first filter call; any listener
        /// attached this early sees no event.
        /// </summary>
        static MapLayerObjectVisibility()
        {
            ShowAll();
        }

        /// <summary>	  
        /// Show visible objects
        /// </summary>	 
        public static void ShowSelected()
        {
            CanShow = Visible;
        }

        /// <summary>	  
        /// Show not visible objects
        /// </summary>	 
        public static void ShowUnselected()
        {
            CanShow = NotVisible;
        }

        /// <summary>	  
        /// Show all objects
        /// </summary>	 
        public static void ShowAll()
        {
            CanShow = All;
        }

        /// <summary>	  
        /// Is object visible by filter
        /// </summary>	 	  
        public static bool IsVisible(MapObject mapObject)
        {
            return CanShow(mapObject);
        }
    }
}
