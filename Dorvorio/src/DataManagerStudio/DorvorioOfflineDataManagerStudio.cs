/*
 * Holds the file names used for raw uploads, and a scene component that keeps the themes, icon
 * sets and UI elements assigned in the inspector. Its Start only reads DataManagerStudio.Instance
 * into a local variable, touching the singleton when the scene starts.
 */
using UnityEngine;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine.SceneManagement;

namespace Dorvorio.DataManagerStudio
{
    /// <summary>
    /// File names that uploaded raw data is stored under, grouped by data kind.
    /// </summary>
    public static class DataManagerStudioConstants
    {
        public static string WellpathUploadName = "WellpathRawData.dev";
        public static string CpiUploadName = "CpiRawData.las";
        public static string CuttingsXrfRawUploadName = "CuttingsXrfRawData.las";
        public static string CuttingsXrfMainUploadName = "CuttingsXrfRawData.las";
        public static string CuttingsXrdUploadName = "CuttingsXrdRawData.las";
    }


    public class DataManagerStudioSceneInit : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector and exposed read-only through Themes.
        /// </summary>
        [SerializeField]
        private ScriptableTheme[] _themes;
        public ScriptableTheme[] Themes => _themes;
        
        [Space]
        [Header("UI elements:")]
        public CursorIconSet CursorIcons;
        public DataTypeIconSet DataTypeIcons;
        public UserInterfaceIconSet UiIcons;
        public UserInterfaceElements UiElements;
        
        public bool Development;
        protected ITheme CurrentTheme;

        private void Start()
        {
            var studio = DataManagerStudio.Instance;
        }
    }
}
