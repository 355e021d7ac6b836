/*
 * Builds one section drawer per colour section name inside a container and keeps them, so they can
 * be themed or thrown away together.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme;
using Dorvorio.Pres.Theme;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorRgbCrud
{
    /// <summary>
    /// The "mapping layers" page of the colour editor: one drawer per colour section, listing the
    /// section's colour mappings.
    /// </summary>
    public class MappingLayerGridLayout : MonoBehaviour
    {
        [SerializeField] private ColorSectionOptionDrawer _drawerPrefab;
        [SerializeField] private RectTransform _container;

        private readonly List<ColorSectionOptionDrawer> _drawers = new List<ColorSectionOptionDrawer>();

        public void InitLayout(IEnumerable<string> colorSections)
        {
            // Each call replaces all drawers, so calling it twice with the same sections does not
            // duplicate them.
            Clear();
            foreach (var section in colorSections)
            {
                var drawer = Instantiate(_drawerPrefab, _container);
                // Clones are activated explicitly, so the prefab's own active state does not
                // matter.
                drawer.gameObject.SetActive(true);
                drawer.Init(section);
                _drawers.Add(drawer);
            }
        }

        public void Clear()
        {
            foreach (var drawer in _drawers)
                if (drawer != null) Destroy(drawer.gameObject);
            _drawers.Clear();
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var drawer in _drawers)
                if (drawer != null) drawer.SetTheme(style);
        }
    }
}
