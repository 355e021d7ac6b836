/*
 * Draws coordinate labels along the four edges of the map view. BaseInit builds a pool of labels
 * and subscribes to camera and screen-size changes. Each refresh returns all shown labels to the
 * pool, reads the geographic bounds of this frame's rect and picks rounded tick values, whose
 * count depends on strip length and the current coordinate format. It then places each label at
 * the canvas offset of its tick's screen position, mirroring latitude on the left and right strips
 * and longitude on the top and bottom strips.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoordinateSharp;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Graphic = UnityEngine.UI.Graphic;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.RulerFrame
{
    public class MapRulerFrame : MonoBehaviour
    {
        private RectTransform _rectTr;

        [SerializeField]
        private RectTransform _poolContainer;
        [SerializeField]
        private RectTransform _top;
        [SerializeField]
        private RectTransform _left;
        [SerializeField]
        private RectTransform _bottom;
        [SerializeField]
        private RectTransform _right;
        [Header("Prefabs"), SerializeField]
        private MapRulerSectionText _textPrefab;
        [Header("Stylables"), SerializeField]
        private Image[] _backgrounds;

        private readonly List<MapRulerSectionText> _activeText = new List<MapRulerSectionText>();
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());

        /// <summary>
        /// Thickness of each ruler strip in canvas units; MapRulerSectionText also uses it for
        /// label height and the right-side offset.
        /// </summary>
        public static readonly float RulerSize = 18f;

        /// <summary>
        /// Minimum spacing between ticks along a strip, in canvas units; SetCoordinateFormatting
        /// resets it from the formatting mode.
        /// </summary>
        private float _minSegmentSize = 45f;

        private Pool<MapRulerSectionText> _textPool;

        private Camera _mapCamera;

        private readonly Dictionary<double, int> _longitudeToUtmZone = new Dictionary<double, int>();

        /// <summary>
        /// A fixed en-US format makes decimals use a point whatever the system culture is;
        /// RefreshRuler overwrites its NumberDecimalDigits on each pass before labels are
        /// formatted.
        /// </summary>
        private readonly NumberFormatInfo _nfi = new CultureInfo("en-US", false).NumberFormat;
        private CoordinateFormatting _formatting;

        /// <summary>
        /// Set at the end of BaseInit; until then RefreshRuler does nothing, so OnEnable or resize
        /// callbacks that arrive first are ignored.
        /// </summary>
        private bool _baseInited;

        public void BaseInit() {
            // The factory parents new labels under the pool container and applies the application
            // theme once, at creation; the release callback moves returned labels back out of the
            // ruler strips.
            _textPool = new Pool<MapRulerSectionText>(() => {
                var t = Instantiate(_textPrefab, _poolContainer);
                t.SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
                return t;
            }, _ => { }, i => {
                i.RectTr.SetParent(_poolContainer);
            });
            _mapCamera = CameraManager.Instance.MapCamera.Camera;
            // Camera changes refresh at once, while screen resizes go through DirtyRuler and wait
            // until the next frame.
            CameraManager.OnCameraChanged += RefreshRuler;
            UiManager.Instance.Canvases.MainCanvas.OnScreenResize += DirtyRuler;
            _baseInited = true;
        }

        public void SetTheme(IUiStyle style) {
            // Backgrounds take the dark UI color at 80% alpha; only labels currently shown are
            // restyled, not those waiting in the pool.
            foreach (var background in _backgrounds) background.color = ColorTools.Alpha(style.UiDark, .8f);
            foreach (var t in _activeText) t.SetTheme(style);
        }

        [UsedImplicitly] private void OnEnable() => RefreshRuler();
        
        [UsedImplicitly] private void OnRectTransformDimensionsChange() => RefreshRuler();

        /// <summary>
        /// Queues RefreshRuler for the next frame under a fixed id, instead of running it inside
        /// the resize callback.
        /// </summary>
        private void DirtyRuler() => InputHandler.Instance.CallNextFrameId("maprpulerframe", RefreshRuler);

        private void RefreshRuler() {
            if (!_baseInited) return;
            if (!gameObject.activeSelf) return;
            // Every label is pooled before anything is checked, so each pass rebuilds the full set
            // and an early return below leaves the ruler empty.
            _activeText.ReturnToPoolAndClear(_textPool);
            
            // number of tick lines on each map edge.
            var (nTicksLeft, nTicksTop) = (Mathf.FloorToInt(_left.rect.height / _minSegmentSize), Mathf.FloorToInt(_top.rect.width / _minSegmentSize));

            // Tick offsets are measured from the left strip's bottom and the top strip's left
            // edge.
            var leftRect = _left.GetRectBounds();
            var topRect = _top.GetRectBounds();

            var geoBounds = MapManager.Instance.GetGeoBounds(RectTr.GetRectBounds());

            var precisionPoint = 6;

            float mpFix;

            var (n, s, w, e) = (geoBounds.North.DoubleToFloat(precisionPoint), 
                geoBounds.South.DoubleToFloat(precisionPoint), 
                geoBounds.West.DoubleToFloat(precisionPoint),
                geoBounds.East.DoubleToFloat(precisionPoint));

            // Degrees are scaled by a million before tick rounding: 10.5 to 10.6 becomes
            // 10,500,000 to 10,600,000, and the ticks are divided back afterwards.
            mpFix = 1e6f;

            var latRange = new FloatRange(s, n, true) * mpFix;
            var lonRange = new FloatRange(w, e, true) * mpFix;

            // An empty or inverted span on either axis stops the refresh with no labels drawn.
            if (latRange.Range() <= 0) return;
            if (lonRange.Range() <= 0) return;

            (float[] latLeftTicks, float[] lonTopTicks) viewportGeoBounds;
            switch (_formatting) {
                case CoordinateFormatting.DD:
                case CoordinateFormatting.DDM:
                case CoordinateFormatting.DMS:

                    // Example: a 450-unit left strip in DD mode passes floor(450 / 45) = 10 as the
                    // latitude tick count.
                    viewportGeoBounds = (latLeftTicks: GraphTools.GetRoundedTicks(latRange, nTicksLeft).Select(t => t / mpFix).ToArray(), lonTopTicks: GraphTools.GetRoundedTicks(lonRange, nTicksTop).Select(t => t / mpFix).ToArray());
                    
                    // All labels share one decimal count, the largest over the ticks of both axes:
                    // ticks 10.52, 10.54 and 3.5 give two.
                    var latLonTickPrecision = viewportGeoBounds.lonTopTicks.Union(viewportGeoBounds.latLeftTicks).Max(t => t.GetNumberOfDecimals());

                    _nfi.NumberDecimalDigits = latLonTickPrecision;
                    
                    foreach (var latTick in viewportGeoBounds.latLeftTicks) {
                        // Projects the point on the west edge at this latitude to the screen,
                        // takes its height above the left strip's bottom and divides by the canvas
                        // scale to get canvas units; the right strip reuses that offset.
                        var latTickPositionY = (GeoConversions.LatLonToScreenPos(new Vector2(w, latTick), _mapCamera).y - leftRect.Bottom) / MainCanvas.CanvasScale;
                        var label = FormatGeoTickLabel(latTick, GlobeAxis.Latitude, viewportGeoBounds);

                        CreateText(_left, GlobeAxis.Latitude, Alignment.Left, label, latTickPositionY);
                        CreateText(_right, GlobeAxis.Latitude, Alignment.Right, label, latTickPositionY);
                    }

                    foreach (var lonTick in viewportGeoBounds.lonTopTicks) {
                        // Same as for latitude, using the point on the north edge and the distance
                        // from the top strip's left edge.
                        var lonTickPositionX = (GeoConversions.LatLonToScreenPos(new Vector2(lonTick, n), _mapCamera).x - topRect.Left) / MainCanvas.CanvasScale;
                        
                        var label = FormatGeoTickLabel(lonTick, GlobeAxis.Longitude, viewportGeoBounds);

                        CreateText(_top, GlobeAxis.Longitude, Alignment.Top, label, lonTickPositionX);
                        CreateText(_bottom, GlobeAxis.Longitude, Alignment.Bottom, label, lonTickPositionX);
                    }

                    break;
                case CoordinateFormatting.UTM:
                    var (southWest, northEast) = (new Coordinate(geoBounds.North, geoBounds.West), new Coordinate(geoBounds.South, geoBounds.East));
                    
                    var latPrecisionPoint = precisionPoint;

                    var swUtm = southWest.UTM;
                    var neUtm = northEast.UTM;
                    
                    var latTicks = GraphTools.GetRoundedTicks(new FloatRange(swUtm.Northing.DoubleToFloat(latPrecisionPoint), neUtm.Northing.DoubleToFloat(latPrecisionPoint)), nTicksLeft);
                    var lonTicks = GraphTools.GetRoundedTicks(new FloatRange(swUtm.Easting.DoubleToFloat(latPrecisionPoint), neUtm.Easting.DoubleToFloat(latPrecisionPoint)), nTicksLeft);
                    
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Degree modes delegate to CoordinateConversions with the shared number format; UTM pairs
        /// the tick with the first tick of the other axis and prints northing with the latitude
        /// zone, or easting with the longitude zone.
        /// </summary>
        private string FormatGeoTickLabel(float tick, GlobeAxis axis, (float[] latLeftTicks, float[] lonTopTicks) ticks) {
            switch (_formatting) {
                case CoordinateFormatting.DD:
                case CoordinateFormatting.DDM:
                case CoordinateFormatting.DMS:
                    return CoordinateConversions.Format(tick, axis, _formatting, _nfi);
                case CoordinateFormatting.UTM:
                    switch (axis) {
                        case GlobeAxis.Latitude:

                            var widthUtm = new Coordinate(tick, ticks.lonTopTicks.GetFirst()).UTM;

                            return string.Format("{0} {1}", widthUtm.Northing, 
                                widthUtm.LatZone);
                        case GlobeAxis.Longitude:
                            var heightUtm = new Coordinate(ticks.latLeftTicks.GetFirst(), tick).UTM;
                            return string.Format("{0} {1}", heightUtm.Easting, heightUtm.LongZone);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(axis), axis, null);
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(_formatting), _formatting, null);
            }
        }

        /// <summary>
        /// Records the label in _activeText so the next refresh pools it. Latitude labels anchor to
        /// the strip's bottom and longitude labels to its left, so the offset from RefreshRuler
        /// becomes the anchored position along that one axis.
        /// </summary>
        private void CreateText(RectTransform parent, GlobeAxis axis, Alignment side, string label, float localPosition) {
            var text = _textPool.Get().Init(label, side);
            _activeText.Add(text);
            text.RectTr.SetParent(parent);
            text.RectTr.SetAnchorAlignment(axis == GlobeAxis.Latitude ? Alignment.Bottom : Alignment.Left, true, true);

            switch (axis) {
                case GlobeAxis.Latitude:
                    text.RectTr.anchoredPosition = Vector2.up * localPosition;
                    break;
                case GlobeAxis.Longitude:
                    text.RectTr.anchoredPosition = Vector2.right * localPosition;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(axis), axis, null);
            }
        }


        /// <summary>
        /// Order matters: the spacing depends on the new mode, and the refresh uses both.
        /// </summary>
        public void SetCoordinateFormatting(CoordinateFormatting formatting) {
            _formatting = formatting;
            _minSegmentSize = GetMinSegmentSize();
            RefreshRuler();
        }

        /// <summary>
        /// Wider spacing means fewer ticks: a 400-unit strip holds floor(400 / 45) = 8 in DD but
        /// floor(400 / 80) = 5 in DMS.
        /// </summary>
        private float GetMinSegmentSize() {
            switch (_formatting) {
                case CoordinateFormatting.DD: return 45;
                case CoordinateFormatting.DDM: return 70;
                case CoordinateFormatting.DMS: return 80;
                case CoordinateFormatting.UTM: return 100;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
