/*
 * Draws the minimap overlay onto a primitive canvas in one of three modes: a view rectangle with
 * crosshair lines, a single position with full-width crosshairs, or a set of dots with one
 * highlighted. Every positional input is a ratio of the minimap, so 0 and 1 are its edges. Each
 * update method records the mode in a watchable, clears the canvas, draws, stores the center and
 * then fires OnRedraw, so listeners always see the new mode and CenterRatio. Init must run before
 * any update, because it builds the stroke style and hover color that the drawing reads.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using PrimitiveUI;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.Minimap
{
    public class MinimapUi : MonoBehaviour
    {
        /// <summary>
        /// Which drawing the overlay last made; it is published through CurrentType so listeners
        /// can react when the mode changes.
        /// </summary>
        public enum RenderType
        {
            Area,
            Position,
            Points
        }
        
        [SerializeField] private Image _renderTextureTarget;
        [SerializeField] private PrimitiveCanvas _crosshairCanvas;
        public Image RenderTextureTarget => _renderTextureTarget;

        /// <summary>
        /// Last drawn center as a ratio of the minimap; in Points mode it is set to (-1, -1), which
        /// lies outside the 0..1 range.
        /// </summary>
        public Vector2 CenterRatio { get; private set; }

        /// <summary>
        /// Applies the theme and returns this, so it can be chained after instantiation.
        /// </summary>
        public MinimapUi Init()
        {
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        /// <summary>
        /// Builds a fresh stroke style from the theme, 0.5 wide in absolute units, so the next
        /// redraw uses the new colors; what is already drawn is not repainted.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _crosshairStyle = new StrokeStyle(style.UiActivePrimary, 0.5f, StrokeScaleMode.Absolute);
            _crosshairHoveredColor = style.IconColor;
        }

        /// <summary>
        /// Assigning Value here on every update lets watchers follow mode switches.
        /// </summary>
        public SWatchable<RenderType> CurrentType = new SWatchable<RenderType>();
        private StrokeStyle _crosshairStyle;
        private Color _crosshairHoveredColor;

        /// <summary>
        /// All three arguments are minimap ratios; the rectangle spans the two corners and the
        /// crosshair is drawn only outside it.
        /// </summary>
        public void UpdateArea(Vector2 centerRatio, Vector2 topLeftRatio, Vector2 bottomRightRatio)
        {
            CurrentType.Value = RenderType.Area;
            // Clears the canvas first so shapes from a previous mode or call do not stay behind.
            _crosshairCanvas.Clear();

            // Fills the area with the crosshair color at 36% alpha, and the path below outlines
            // the same four corners, closing back on the top-left.
            _crosshairCanvas.DrawRectangle(topLeftRatio.x, topLeftRatio.y,
                bottomRightRatio.x - topLeftRatio.x, bottomRightRatio.y - topLeftRatio.y, _crosshairStyle.color.Alpha(0.36f));
            _crosshairCanvas.DrawPath(new[]
            {
                topLeftRatio,
                new Vector2(bottomRightRatio.x, topLeftRatio.y),
                bottomRightRatio,
                new Vector2(topLeftRatio.x, bottomRightRatio.y),
                topLeftRatio
            }, _crosshairStyle);
            // Crosshair lines
            
            _crosshairCanvas.DrawPath(new []
            {
                new Vector2(1, centerRatio.y),
                new Vector2(bottomRightRatio.x, centerRatio.y),
            }, _crosshairStyle);   
            // Each of these segments runs from a minimap edge (0 or 1) to the matching side of the
            // rectangle, so the lines point at the area without crossing it.
            _crosshairCanvas.DrawPath(new []
            {
                new Vector2(0, centerRatio.y),
                new Vector2(topLeftRatio.x, centerRatio.y),
            }, _crosshairStyle);
            _crosshairCanvas.DrawPath(new []
            {
                new Vector2(centerRatio.x, 1),
                new Vector2(centerRatio.x, topLeftRatio.y),
            }, _crosshairStyle);
            _crosshairCanvas.DrawPath(new []
            {
                new Vector2(centerRatio.x, 0),
                new Vector2(centerRatio.x, bottomRightRatio.y),
            }, _crosshairStyle);

            // Stored before OnRedraw so handlers read the value that was just drawn.
            CenterRatio = centerRatio;
            OnRedraw?.Invoke();
        }

        public void UpdatePosition(Vector2 centerRatio)
        {
            CurrentType.Value = RenderType.Position;
            
            _crosshairCanvas.Clear();
            // A dot of radius 0.02 marks the point, and the two paths below run the full 0..1
            // width and height through it.
            _crosshairCanvas.DrawCircle(centerRatio, 0.02f, _crosshairStyle.color);
            _crosshairCanvas.DrawPath(new []
            {
                new Vector2(0, centerRatio.y),
                new Vector2(1, centerRatio.y),
            }, _crosshairStyle);   
            _crosshairCanvas.DrawPath(new []
            {
                new Vector2(centerRatio.x, 0),
                new Vector2(centerRatio.x, 1),
            }, _crosshairStyle);   

            CenterRatio = centerRatio;
            OnRedraw?.Invoke();
        }

        /// <summary>
        /// A hoveredIndex that matches no list index, such as -1, leaves every dot in the normal
        /// color.
        /// </summary>
        public void UpdateMultiplePoints(List<Vector2> centerRatios, int hoveredIndex)
        {
            CurrentType.Value = RenderType.Points;
            
            _crosshairCanvas.Clear();

            for (var i = 0; i < centerRatios.Count; i++)
            {
                var pos = centerRatios[i];
                var color = i == hoveredIndex ? _crosshairHoveredColor : _crosshairStyle.color;
                _crosshairCanvas.DrawCircle(pos, 0.02f, color);
            }
            
            // Several points have no single center, so the value is set outside the 0..1 range.
            CenterRatio = Vector2.one * -1;
            OnRedraw?.Invoke();
        }

        /// <summary>
        /// Raised at the end of each update method after the canvas has been redrawn.
        /// </summary>
        public Action OnRedraw;
    }
}
