/*
 * Holds the inspector-assigned buttons, scroll view and drawer of the filter panel's layout and
 * applies the UI theme style to each of them.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel
{
    using Pres.MonoBehaviours.UI.Components;
    using Pres.MonoBehaviours.UI.Panels.FiltersPanel;
    using Theme;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;

    public class CustomFilterPanelContent : MonoBehaviour
    {
        public Button CreateFilterButton;

        public Button ViewFiltersButton;
        public Button ActivateAllFilterButton;
        public Button DeactivateAllFilterButton;

        public ScrollRect ScrollRect;
        
        public DrawerRect FilterDrawer;

        /// <summary>
        /// CustomFilterPanel parents its filter rows under this same ScrollRect.content.
        /// </summary>
        public RectTransform FilterLayout => ScrollRect.content;

        public void SetTheme(IUiStyle style)
        {
            CreateFilterButton.StyleSelectable(style, DropdownStyle.Regular);

            ViewFiltersButton.StyleSelectable(style, DropdownStyle.Regular);

            ScrollRect.StyleScrollRect(style);
            
            // The activate-all and deactivate-all buttons share the dark button style; the other
            // two buttons use the regular dropdown style.
            ActivateAllFilterButton.StyleButton(style, SelectableStyle.Dark, true);
            DeactivateAllFilterButton.StyleButton(style, SelectableStyle.Dark, true);
            FilterDrawer.SetTheme(style);
        }
    }
}
