/*
 * Holds an immutable description of a map pin: a coordinate, a display name, an icon sprite,
 * whether it appears on the flat map and on the globe, and an optional info-panel view model. It
 * can be built from plain values or copied from a ScriptableCustomPinPosition. In that case
 * latitude and longitude become a LatLonCoordinate, the icon is resolved to a Sprite and the view
 * model is wrapped.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.ScriptableViewModels;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers {
    [System.Serializable]
    public class CustomPinPosition {
        public LatLonCoordinate Position { get; }

        public string Name { get; }

        public Sprite Icon { get; }

        public bool ShowInMap { get; }
        public bool ShowOnGlobe { get; }
        public InfoPanelFromScriptableViewModel FromScriptableViewModel { get; }

        /// <summary>
        /// Leaves FromScriptableViewModel null, so code that reads it must allow for pins that have
        /// no info panel.
        /// </summary>
        public CustomPinPosition(LatLonCoordinate position, string name, Sprite icon, bool showInMap, bool showOnGlobe) : this(
            position, name, icon, showInMap, showOnGlobe, null) {
            
        }

        public CustomPinPosition(LatLonCoordinate position, string name, Sprite icon, bool showInMap, bool showOnGlobe, InfoPanelFromScriptableViewModel fromScriptableViewModel) {
            Position = position;
            Name = name;
            Icon = icon;
            ShowInMap = showInMap;
            ShowOnGlobe = showOnGlobe;
            FromScriptableViewModel = fromScriptableViewModel;
        }

        public CustomPinPosition(ScriptableCustomPinPosition pin) {
            Position = new LatLonCoordinate(pin.Latitude, pin.Longitude);
            Name = pin.Name;
            Icon = pin.Icon.GetSprite();
            ShowInMap = pin.ShowInMap;
            ShowOnGlobe = pin.ShowOnGlobe;
            FromScriptableViewModel = new InfoPanelFromScriptableViewModel(pin.ViewModel);
        }
    }
}
