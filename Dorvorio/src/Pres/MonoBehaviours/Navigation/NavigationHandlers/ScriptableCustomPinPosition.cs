/*
 * Asset, created from the asset creation menu, that describes one custom pin: an address and
 * latitude/longitude for placing it, a display name and icon, separate switches for showing it on
 * the map and on the globe, and an info panel view model.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.ScriptableViewModels;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    [CreateAssetMenu(menuName = "Dorvorio/Custom/CustomPinPosition")]
    public class ScriptableCustomPinPosition : ScriptableObject
    {
        #region Variables

        [Header("Location:")]
        public string Address;

        public float Latitude;
        public float Longitude;
        
        [Header("Settings:")]
        public string Name;
        public Texture2D Icon;
        public bool ShowInMap;
        public bool ShowOnGlobe;
        public ScriptableInfoPanelViewModel ViewModel;
        #endregion
    }
}
