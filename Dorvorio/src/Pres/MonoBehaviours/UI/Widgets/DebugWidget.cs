/*
 * Shows a debug panel with the camera zoom, the current UTM zone and a frame rate averaged over
 * about one second. InitWidget applies the theme, hooks UpdateReadouts to the per-frame OnUpdate
 * event and hides the memory log. Each frame refreshes the zoom and zone text and stores one rate
 * sample. Roughly once a second, OnSecondTick shows the average and clears the samples.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.WebGlUtils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets
{
    public class DebugWidget : UiWidget
    {
        public Image Bg;
        [Space]
        public TMP_Text ZoomLevelText;
        public TMP_Text UtmZoneText;
        public TMP_Text NavHandlerZoomText;
        public TMP_Text FpsText;
        public TMP_Text WebGlMemoryLog;

        /// <summary>
        /// Countdown in unscaled seconds to the next average. It starts at 0, so the first frame
        /// already triggers a tick with a single sample.
        /// </summary>
        float _secondTick;
        private List<float> _avgRate;
        
        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        protected override UiWidget InitWidget()
        {
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            OnUpdate += UpdateReadouts;
            _avgRate = new List<float>();
            WebGlMemoryLog.gameObject.SetActive(false);
            // The log is hidden on the line above, so this picks the 120 width; Vector2.right
            // leaves the height delta at zero.
            RectTr.sizeDelta = Vector2.right * (WebGlMemoryLog.gameObject.activeSelf ? 160 : 120);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            Bg.color = style.WidgetBackgroundColor;
            foreach (var txt in new TMP_Text[] {ZoomLevelText, UtmZoneText, FpsText})
                txt.StyleText(TextType.Regular);
        }

        void UpdateReadouts()
        {
            ZoomLevelText.text = $"Zoomlevel: {CameraManager.Instance.ActiveCamera.CameraZoom:0.00}";
            UtmZoneText.text = $"UtmZone: {MapManager.Instance.CurrentUtmZone}";

            _secondTick -= Time.unscaledDeltaTime;
            // Each sample is the instant rate 1/dt, so 0.016 s gives 62.5; the tick then averages
            // these per-frame rates.
            _avgRate.Add(1 / Time.unscaledDeltaTime);
            if (_secondTick < 0)
            {
                // Setting the countdown back to 1, rather than adding 1, drops any overshoot, so
                // more than one second of unscaled time passes between ticks.
                _secondTick = 1;
                OnSecondTick();
            }
        }
        
        void OnSecondTick()
        {
            // The list is never empty here because UpdateReadouts adds a sample before every tick.
            FpsText.text = $"Fps: {_avgRate.Average():0.00}";
            _avgRate.Clear();

            if (WebGlMemoryLog.gameObject.activeSelf)
                WebGlMemoryLog.text = "WebGL memory log: \n" + WebGlExtensions.GetMemoryLog();
        }

        public override WidgetPrefs GetDefaultPrefs()
        {
            return new WidgetPrefs(false, false, new Vector2(0, 0.2f));
        }
    }
}
