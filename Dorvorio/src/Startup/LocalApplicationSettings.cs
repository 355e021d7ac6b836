/*
 * Static store for the icons, UI element sets, general map setups and local user settings that the
 * rest of the app reads after startup. Init sets the four icon and element sets,
 * InitGenericMapSetups replaces the map setups, and the local user settings are built on first
 * read and reused after that.
 */
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.Theme;

namespace Dorvorio.Startup
{
    
    public class LocalApplicationSettings
    {
        
        public static CursorIconSet CursorIcons { get; private set; }
        public static UserInterfaceIconSet UiIcons { get; set; }
        public static DataTypeIconSet DataTypeIcons { get; set; }
        public static UserInterfaceElements UiElements { get; set; }
        
        /// <summary>
        /// Starts as an empty array, so readers get no setups rather than null before
        /// InitGenericMapSetups runs.
        /// </summary>
        private static MapSetup[] _generalMapSetups = new MapSetup[0];
        public static MapSetup[] GeneralMapSetups => _generalMapSetups;
        
        private static ILocalUserSettings _localUserSettings;
        
        public static ILocalUserSettings LocalUserSettings => _localUserSettings ?? (_localUserSettings = new LocalUserSettings());

        public static void InitGenericMapSetups(MapSetup[] mapSetups)
        {
            _generalMapSetups = mapSetups;
        }

        public static void Init(CursorIconSet cursorIcons, UserInterfaceIconSet uiIcons,
            DataTypeIconSet dataTypeIcons, UserInterfaceElements uiElements)
        {
            CursorIcons = cursorIcons;
            UiIcons = uiIcons;
            DataTypeIcons = dataTypeIcons;
            UiElements = uiElements;
        }
    }
}
