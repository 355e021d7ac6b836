/*
 * Thin launcher canvas that passes both of its calls to the serialized LoadProjectsComponent: Init
 * starts loading the project list, and SetTheme passes the style on.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.Theme;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    public class LauncherCanvas : MonoBehaviour
    {
        [UsedImplicitly, SerializeField]
        private Image _dorvorioLogo;
        [UsedImplicitly, SerializeField]
        private TMPro.TextMeshProUGUI _dorvorioVersionText;
        [UsedImplicitly, SerializeField]
        private LoadProjectsComponent _loadProjectsComponent;
        [SerializeField, Header("Stylables")]
        private ScrollRect _projectScrollRect;

        public void Init()
        {
            _loadProjectsComponent.LoadProjects();
        }

        /// <summary>
        /// Only the project component is styled here; the logo, version text and scroll rect keep
        /// their existing look.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _loadProjectsComponent.SetTheme(style);
        }
    }
}
