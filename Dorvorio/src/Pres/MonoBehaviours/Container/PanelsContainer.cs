/*
 * Inspector-assigned prefab references for the panel contents, their filter controllers, and the
 * inspector and user list items, grouped by Header attributes. The class has no behaviour, so a
 * field left unassigned stays null. Unity serializes these fields by name, so renaming one drops
 * its assigned prefab in every scene and prefab unless the old name is kept with
 * FormerlySerializedAs.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.SettingsPanels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.TagsPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    /// <summary>
    /// Prefabs of the dockable panels' contents and of the rows and controllers they fill
    /// themselves with.
    /// </summary>
    public class PanelsContainer : MonoBehaviour
    {
        [Header("Panel contents")]
        public FilterPanelContent FilterPanelContentPrefab;
        public CustomFilterPanelContent CustomFilterPanelContentPrefab;
        public DataTablePanelContent DataTablePanelContentPrefab;
        public LayersLayout LayersLayoutPrefab;
        public InfoPanelContent InfoPanelContentPrefab;
        public TagsPanelContent TagsPanelContentPrefab;
        public AttributeItem AttributeItemPrefab;

        [Header("Filter controllers")]
        public BooleanFilterController BooleanFilterControllerPrefab;
        public ListFilterController ListFilterControllerPrefab;
        public RangeFilterController RangeFilterControllerPrefab;
        public CuttingsFilterController CuttingsFilterControllerPrefab;
        public SpatialFilterController SpatialFilterControllerPrefab;
        public CustomFilterPrefab CustomFilterPrefab;
        /// <summary>
        /// Unlike its neighbours this field has no Prefab suffix, and its assignment is serialized
        /// under this exact name.
        /// </summary>
        public AdvancedFilterController AdvancedFilterController;

        [Header("Inspector and users")]
        public DataTypeOptionsDrawer DataTypeOptionsDrawerPrefab;
        public UserItemPrefab UserItemPrefab;
    }
}
