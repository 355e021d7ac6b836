/*
 * Holds the filter panel's scroll view, the transform that FilterPanel parents its data-type
 * drawers under, and the quick filters header, and applies a theme to the scroll view and to the
 * header at a fixed 12 pt size.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Pres.Theme;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel
{
    public class FilterPanelContent : MonoBehaviour
    {
        public ScrollRect ScrollRect;

        public Transform QuickFiltersTransform;

        public TextMeshProUGUI QuickFiltersHeader;

        public void SetTheme(IUiStyle style)
        {
            ScrollRect.StyleScrollRect(style);

            QuickFiltersHeader.StyleTextCustomSize(12f);
        }
    }
}
