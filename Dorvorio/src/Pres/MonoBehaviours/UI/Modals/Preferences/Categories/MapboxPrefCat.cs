/*
 * Drives the map preferences panel. Toggles and dropdowns are loaded from the saved user
 * preferences and then wired to MainCanvas and MapManager, so later edits apply at once. Both map
 * style dropdowns share one list, _mapSetupCache, which RefreshMapStyleInput rebuilds when
 * ApplicationSettings reports a changed map setup collection and on each SetTheme. The dropdown
 * callbacks index into that list, so the options and the cache must keep the same order. Each Init
 * call adds listeners and an event subscription.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Models.ApplicationSettings.UserPreferences;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    public class MapboxPrefCat : MonoBehaviour
    {
        [Header("Map ruler frame")]
        [SerializeField]
        private Toggle               _displayRulerFrameToggle;
        [SerializeField]
        private LabeledElement       _rulerFrameFormattingDropdown;

        [Header("Mapbox settings")]
        [SerializeField]
        private TMP_Dropdown         _2dMapStylesDropdown;
        [SerializeField]
        private TMP_Dropdown         _globeMapStylesDropdown;
        [SerializeField]
        private TMP_InputField       _customStyleInput;
        [SerializeField]
        private Button               _customStyleInputBtn;
        [SerializeField]
        private Toggle               _loadingIconToggle;
        [SerializeField]
        private Toggle               _retinaToggle;
        [SerializeField]
        private Toggle               _compressionToggle;
        [SerializeField]
        private Toggle               _mipmapToggle;
        [SerializeField]
        private Toggle               _buildingsToggle;
        
        [SerializeField]
        private Button               _clearMapboxCacheBtn;
        
        [Header("Stylables")]
        [SerializeField]
        private TMP_Text[]           _subHeaders;
        [SerializeField]
        private TextMeshProUGUI[]    _textElements;

        /// <summary>
        /// Entry 0 is always the active theme's own map setup. The remaining entries follow
        /// ApplicationSettings.MapSetups in order.
        /// </summary>
        private readonly List<MapSetup> _mapSetupCache = new();

        public void Init()
        {
            IUserPreferences savedPreferences = ApplicationSettings.UserPreferences;
            MainCanvas mainCanvas = AppManagers.UiManager.Instance.Canvases.MainCanvas;

            // The subscription comes before the first refresh so that later collection changes
            // also rebuild the dropdowns.
            ApplicationSettings.OnMapSetupCollectionChanged       += RefreshMapStyleInput;
            RefreshMapStyleInput();

            // Saved values are assigned before the listeners below are added, so loading state
            // does not push changes back to the canvas or the map manager.
            _displayRulerFrameToggle.isOn = savedPreferences.DisplayMapRulerFrame;
            _displayRulerFrameToggle.onValueChanged.AddListener(mainCanvas.SetRulerFrameVisible);

            // The option order must match CoordinateFormatting, because the dropdown index is cast
            // straight to that enum and back.
            _rulerFrameFormattingDropdown.DropdownTmp.SetOptions(new[] { "DD", "DDM", "DMS" });
            _rulerFrameFormattingDropdown.DropdownTmp.value = (int)savedPreferences.MapRulerFrameFormatting;
            _rulerFrameFormattingDropdown.DropdownTmp.onValueChanged.AddListener(index => mainCanvas.SetRulerFrameCoordinateFormatting((CoordinateFormatting)index));
            _customStyleInputBtn.onClick.AddListener(() => AppManagers.MapManager.Instance.SetMapboxImageSource(_customStyleInput.text));
            _clearMapboxCacheBtn.onClick.AddListener(AppManagers.MapManager.ClearMapboxCache);

            // The loading icon starts on whatever the preferences hold.
            _loadingIconToggle.isOn = true;
            _retinaToggle.isOn = savedPreferences.Retina;
            _compressionToggle.isOn = savedPreferences.Compression;
            _mipmapToggle.isOn = savedPreferences.MipMap;

            // The bool argument is ignored and isOn is read instead; both hold the same value when
            // the callback runs.
            _buildingsToggle.onValueChanged.AddListener(_ =>AppManagers.MapManager.Instance.ToggleBuildingLayer(_buildingsToggle.isOn));

            // The three quality toggles share one handler that sends the full current trio, so
            // changing any one of them resends all three.
            foreach (Toggle t in new[] { _retinaToggle, _compressionToggle, _mipmapToggle})
                t.onValueChanged.AddListener(_ => UpdateQualitySettings());
            _loadingIconToggle.onValueChanged.AddListener(ToggleLoadingIcon);
        }

        public void SetTheme(IUiStyle style)
        {
            _displayRulerFrameToggle.GetComponent<ToggleButtonSpriteSwap>().SetTheme(style);
            _rulerFrameFormattingDropdown.SetTheme(style);
            _2dMapStylesDropdown.StyleDropdown(style);
            _globeMapStylesDropdown.StyleDropdown(style);
            _customStyleInput.StyleInputField(style);
            _customStyleInputBtn.StyleSelectable(style);
            _clearMapboxCacheBtn.StyleSelectable(style);

            _textElements.StyleText(TextType.Menu);
            _subHeaders.StyleText(TextType.Header3);

            RefreshMapStyleInput();
        }

        /// <summary>
        /// Rebuilds both map style dropdowns from the theme's setup plus
        /// ApplicationSettings.MapSetups, then reselects the saved 2D and globe setups by
        /// ContentId.
        /// </summary>
        private void RefreshMapStyleInput()
        {
            IUserPreferences savedPreferences = ApplicationSettings.UserPreferences;

            _mapSetupCache.Clear();
            _mapSetupCache.Add(ApplicationSettings.Theme.MapStyle.ThemeMapSetup);
            _mapSetupCache.AddRange(ApplicationSettings.MapSetups);

            string[] options = _mapSetupCache.Select(m => m.MapName).ToArray();
            foreach (var mapStylesDropdown in new TMP_Dropdown[] { _2dMapStylesDropdown, _globeMapStylesDropdown })
            {
                // Old listeners are removed before the value is set, so restoring the saved
                // selection does not activate a map setup and earlier lambdas do not stack up.
                mapStylesDropdown.onValueChanged.RemoveAllListeners();
                mapStylesDropdown.SetOptions(options);
            }

            var mapSetup = _mapSetupCache.FirstOrDefault(m => m.ContentId.Equals(savedPreferences.MapSetup2d));
            // A saved id that is not in the cache falls back to index 0, the theme's setup. For
            // example, with cache [theme, A, B] and a saved id matching B, the index is 2.
            int index = mapSetup != null ? _mapSetupCache.IndexOf(mapSetup) : 0;
            _2dMapStylesDropdown.value = index;
            // The lambda reads _mapSetupCache when it is called, so it resolves against the latest
            // rebuild.
            _2dMapStylesDropdown.onValueChanged.AddListener(index =>
                AppManagers.MapManager.Instance.Activate2dMapSetup(_mapSetupCache[index].ContentId, true));

            var mapSetupGlobe = _mapSetupCache.FirstOrDefault(m => m.ContentId.Equals(savedPreferences.MapSetupGlobe));
            int indexGlobe = mapSetupGlobe != null ? _mapSetupCache.IndexOf(mapSetupGlobe) : 0;
            _globeMapStylesDropdown.value = indexGlobe;
            _globeMapStylesDropdown.onValueChanged.AddListener(index =>
                AppManagers.MapManager.Instance.ActivateGlobeMapSetup(_mapSetupCache[index].ContentId, true));
        }

        private void UpdateQualitySettings() =>
            AppManagers.MapManager.Instance.SetQualitySettings(_retinaToggle.isOn, _compressionToggle.isOn, _mipmapToggle.isOn);
        
        private void ToggleLoadingIcon(bool on) => AppManagers.MapManager.Instance.ToggleLoadingSprite(on);
    }
}
