/*
 * Shows or hides the polygon edit UI. SetToEdit passes the polygon to the taskbar, then activates
 * the UI when a polygon is given and deactivates it for null. The first call with a polygon marks
 * the UI as set up and applies the theme. SetTheme calls before that are ignored. ExitView hides
 * the UI by passing null.
 */
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView
{
    public class PolygonEditViewUi : MonoBehaviour
    {
        [SerializeField] private PolygonEditViewTaskbar _taskbar;
        [SerializeField] private ToolEditIndicator _vertexEditIndicator;

        public ToolEditIndicator VertexEditIndicator => _vertexEditIndicator;

        private bool _isInited;

        public void SetTheme(IUiStyle style)
        {
            // Before the first polygon is shown, theme changes are ignored and the children stay
            // unstyled.
            if (!_isInited)
                return;

            _taskbar.SetTheme(style);
            _vertexEditIndicator.SetTheme(style);
        }

        public void SetToEdit(PolygonToolObject polygon)
        {
            // The taskbar gets the value before the UI is hidden, including null on exit.
            _taskbar.SetEditMode(polygon);

            var show = polygon != null;
            gameObject.SetActive(show);

            if (!show)
                return;

            // Stays true after an exit, so later theme changes apply even while the UI is hidden.
            _isInited = true;
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void ExitView()
        {
            SetToEdit(null);
        }
    }
}
