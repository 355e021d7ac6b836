/*
 * Top-level prefab registry for the UI: Canvases, Panels and Widgets point to further containers,
 * and the remaining fields are single prefabs for panel headers, widget controllers and reusable
 * parts. It holds no logic, and a field left unassigned in the Inspector stays null.
 */
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Tacticsoft;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    /// <summary>
    /// The UI prefabs: canvases, panel contents, map widgets, and the small parts that code puts
    /// together at run time.
    /// </summary>
    public class UiContainer : MonoBehaviour
    {
        [Header("Canvases")]
        public CanvasContainer Canvases;
        [Header("Panels")]
        public PanelsContainer Panels;
        [Header("Widgets")]
        public WidgetsContainer Widgets;

        [Header("Dockables")]
        public UiPanelHeader UiPanelHeader;
        public UiWidgetController UiWidgetController;

        [Header("Components")]
        public ObjectLabel ObjectLabelPrefab;
        public OptionItem OptionItemPrefab;
        public LabeledSymbol LabeledSymbolPrefab;
        public SubDrawerRect SubDrawerRect;
        public TMP_InputField InputFieldTmp;
        public TableView TableViewPrefab;
        public SearchableDropdownItem SearchableDropdownItemPrefab;
        public DeleteElement DeleteInputField;
    }
}
