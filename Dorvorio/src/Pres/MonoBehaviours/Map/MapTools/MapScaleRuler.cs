/*
 * Sizes an on-screen scale bar and its label. UpdateRuler measures a vertical probe of
 * MaxRulerLength canvas units centered on the screen. It converts both probe ends to world points
 * and then to latitude and longitude, and measures their ground distance in kilometres with a
 * CheapRuler. It then shrinks the bar to the first snap distance that fits and writes that
 * distance in the selected unit.
 */
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.Utils;
using Mapbox.CheapRulerCs;
using Mapbox.Utils;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    public class MapScaleRuler : MonoBehaviour
    {
        /// <summary>
        /// The unit used only for the label text; measurement and snapping are always done in
        /// kilometres.
        /// </summary>
        public RulerExtensions.Units _currentUnit;

        public RectTransform ScaleRuler;
        public RectTransform Left;
        public RectTransform Right;
        public TMP_Text RulerText;

        CheapRuler _cheapRuler;
        [Space]
        public float LineThickness = 2;
        RectTransform _container;
        float _customScale;

        RectTransform Container => _container ?? (_container = transform.parent.RectTr());
        float Padding => 4;

        /// <summary>
        /// The parent's width plus 4 units of padding on each side, e.g. 172 + 8 = 180; falls back
        /// to 180 when there is no parent RectTransform.
        /// </summary>
        public float MaxRulerLength => (Container?.Width() + Padding * 2) ?? 180;

        public void UpdateRuler()
        {
            // The whole update is skipped while the camera switch transition runs.
            if (CameraManager.Instance.InCameraSwitchTransition) return; //This is sloppy and might be solved better with events

            // The screen center is scaled by CanvasScale and truncated to whole units.
            int xMid = (int)(Screen.width * MainCanvas.CanvasScale / 2);
            int yMid = (int)(Screen.height * MainCanvas.CanvasScale / 2);

            Vector2 maxScreenRulerTop = new(xMid, yMid - (MaxRulerLength / 2));
            Vector2 maxScreenRulerBottom = new(xMid, yMid + (MaxRulerLength / 2));

            Vector3 maxScreenTopWorldPoint = CameraManager.Instance.Camera.ScreenToWorldPoint(maxScreenRulerTop);
            Vector3 maxScreenBottomWorldPoint = CameraManager.Instance.Camera.ScreenToWorldPoint(maxScreenRulerBottom);

            Vector2d maxScreenTopLatLon = AppManagers.MapManager.Instance.WorldToGeoPosition(maxScreenTopWorldPoint);
            Vector2d maxScreenBottomLatLon = AppManagers.MapManager.Instance.WorldToGeoPosition(maxScreenBottomWorldPoint);

            //Reverse the Vector2Ds to work with the Distance methods
            Vector2d top = new(maxScreenTopLatLon.y, maxScreenTopLatLon.x);
            Vector2d bottom = new(maxScreenBottomLatLon.y, maxScreenBottomLatLon.x);

            // The ruler is built for the map's current latitude (CurrentLatLon.x), so distances
            // fit the area being viewed.
            var cheapRuler = new CheapRuler(AppManagers.MapManager.Instance.CurrentLatLon.x, CheapRulerUnits.Kilometers);
            double geoDistance = cheapRuler.Distance(top, bottom);

            float newWidth = MaxRulerLength;

            //Loop snap intervals and get the revere-rounded approximation
            for (int i = 0; i < RulerExtensions.GeoSnaps.Length; i++)
            {
                // The first GeoSnaps entry not larger than the measured distance wins. The bar
                // shrinks by snap / distance and is then divided by CanvasScale. E.g. a 3.4 km
                // span with snap 2 gives 180 * 2 / 3.4 ≈ 105.9. If no entry qualifies, the width
                // stays at MaxRulerLength and the label shows the raw distance.
                if (RulerExtensions.GeoSnaps[i] <= geoDistance)
                {
                    float snapFactor = RulerExtensions.GeoSnaps[i] / (float)geoDistance;
                    newWidth *= snapFactor;
                    newWidth /= MainCanvas.CanvasScale;
                    geoDistance = RulerExtensions.GeoSnaps[i];
                    // Pushing i to the array length ends the loop after the first match.
                    i = RulerExtensions.GeoSnaps.Length;
                }
            }

            ScaleRuler.sizeDelta = new Vector2(Mathf.Min(newWidth), LineThickness);
            // The label shows the snapped distance converted to _currentUnit and rounded to two
            // decimals, followed by the unit's short name.
            RulerText.text = $"{Math.Round(RulerExtensions.ConvertTo(geoDistance, _currentUnit), 2)} " + RulerExtensions.UnitNameShort[_currentUnit];
        }

        
    }
}
