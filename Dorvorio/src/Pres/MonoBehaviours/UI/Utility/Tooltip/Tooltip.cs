/*
 * Drives one tooltip that the whole application shares through static state. Callers push a
 * TooltipState with SetTooltip and keep the returned TooltipUser; the most recently added user
 * still in the list is shown, and killing a user falls back to the one before it. Each change to
 * the list runs RefreshCurrentTooltip, which rebuilds the content, arrow, side stripe, padding and
 * pivot, and sets HasActiveTooltip, which fades and scales the tooltip in or out. Each LateUpdate
 * reloads text or rows from the state, places the tooltip for its target type and clamps it into
 * the main canvas. Init must run before any static member is used, because those members go
 * through _instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;


namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    public class Tooltip : MonoBehaviour
    {	        
	    [SerializeField] private TMPro.TMP_Text _text;
	    [SerializeField] private Image _arrow;
	    [SerializeField] private Image _leftDetail;
	    [SerializeField] private FadeableElement _fader;
	    /// <summary>
	    /// These static accessors read from _instance, so they fail until Init has set it.
	    /// </summary>
	    private static TMPro.TMP_Text Text => _instance._text;
	    private static Image Arrow => _instance._arrow;
	    private static Image Detail => _instance._leftDetail;
	    private static FadeableElement Fader => _instance._fader;

        private static RectTransform _rectTr;
        private static Tooltip _instance;
        private RectTransform _bounds;
        
        // =============== TOOLTIP SELECTION ===============

        public static int MaxRows => Mathf.FloorToInt(Screen.height / 14f);
        
        /// <summary>
        /// Used as a bool through conversion; after Init, its OnChanged event drives
        /// SetTooltipActive.
        /// </summary>
        private static readonly BoolWatchable HasActiveTooltip = new BoolWatchable();
        /// <summary>
        /// Works as a stack: the last entry is the tooltip shown.
        /// </summary>
        private static readonly List<TooltipUser> _tooltipsUsers = new List<TooltipUser>();

        /// <summary>
        /// The widest a rows-mode tooltip may be set to by SetRows.
        /// </summary>
        private const float MaxWidth = 300;
        
        private static TooltipUser _activeTooltip;
        /// <summary>
        /// Null whenever no user is active; LateUpdate returns early before reading it.
        /// </summary>
        private static TooltipState _state;
        
        /// <summary>
        /// LateUpdate subtracts this, so the tooltip sits 12 units right of and above the cursor in
        /// screen space.
        /// </summary>
        private static Vector3 _mouseOffsetPosition => new Vector2(-12, -12);
        private Camera _camera;
        
        /// <summary>
        /// Shared by every tooltip; each refresh resets Spacing and sets Arrow.
        /// </summary>
        private static readonly PlaceOnSideSettings _placementSettings = new PlaceOnSideSettings();

        public void Init()
        {
            // Assigned first, because the rest of Init and every static helper go through
            // _instance.
            _instance = this;
            _rectTr = GetComponent<RectTransform>();
            // The main canvas is the area that LateUpdate keeps the tooltip inside.
            _bounds = AppManagers.UiManager.Instance.Canvases.MainCanvas.RectTr;

            // --------- Arrow ---------
            _arrow.sprite = Startup.ApplicationSettings.Theme.UiStyle.UiElements.TooltipArrow;
            _arrow.rectTransform.sizeDelta = TooltipExtensions.ArrowSize;
            
            
            // --------- Bounds ---------
            _placementSettings.Spacing = TooltipExtensions.StandardSpacing;

            // --------- Rows ---------
            _rowPool = new Pool<LabeledSymbol>(() =>
                    Instantiate(_rowPrefab, _rectTr).BaseInit(LabeledSymbol.FitWidthSetting.FitParent, _rowPool, _activeRows),
                r => {},
                i =>
                {
                    // Returned rows are hidden and moved back under the tooltip so they can be
                    // reused from the pool.
                    i.gameObject.SetActive(false);
                    i.RectTr.SetParent(_rectTr);
                    i.name = "pooled";
                });

            // Shows any user already in the list, then subscribes. The direct
            // SetTooltipActive(false) call makes the tooltip start hidden whether or not the
            // watchable raised a change.
            RefreshCurrentTooltip();
            HasActiveTooltip.OnChanged += SetTooltipActive;
            SetTooltipActive(false);
            
            
            _camera = Pres.MonoBehaviours.Navigation.CameraManager.Instance.Camera;
            // The camera is read again whenever the view type changes, so WorldPosition targets
            // are projected through the camera currently in use.
            Pres.MonoBehaviours.Navigation.CameraManager.Instance.CurrentViewType.OnChanged += (_ => _camera = Pres.MonoBehaviours.Navigation.CameraManager.Instance.Camera);
        }

        public void SetTheme(IUiStyle style)
        {
            ComponentStyling.StyleText(_text, TextType.Regular);
            _leftDetail.color = style.UiActivePrimary;
					
            var background = GetComponent<Image>();
            background.sprite = style.UiElements.InputElementFill;
            background.color = style.WidgetBackgroundColor;
            background.type = Image.Type.Sliced;

            // The arrow takes the background colour so it looks like part of the same shape.
            _arrow.color = background.color;
            // Rows are restyled as well, because they are built outside this method.
            foreach (var r in _activeRows)
                r.SetTheme(style);
        }

        public void LateUpdate()
        {
            // LateUpdate runs after every Update, so text or target positions changed this frame
            // show without a frame of lag.
            if (!HasActiveTooltip) return;
            
            switch (_state.DrawingType)
            {
                case TooltipDrawingType.Text:
                    // Text is read from the state every frame, so changing TooltipState.Text
                    // updates an open tooltip.
                    _text.text = _state.Text;
                    break;
                case TooltipDrawingType.Rows:
                    // With no rows there is nothing to size, so the whole frame is skipped,
                    // including placement.
                    if(!_state.TooltipRows.HasContent())
                        return;
                    
                    // Rows are returned to the pool and rebuilt every frame, which keeps them in
                    // step with the state's array.
                    SetRows(_state.TooltipRows);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            
            var targetType = _state.TargetType;
            // A RectTransform target that is missing or destroyed falls back to following the
            // pointer.
            if(targetType == TooltipTargetType.RectTransform && !_state.ArrowTarget)
                targetType = TooltipTargetType.Pointer;
            
            // The alignment offset is used only by the screen and world cases; PlaceOnSide uses
            // the settings' spacing itself.
            var offset = _state.Alignment.GetOffset(_placementSettings.Spacing);
            
            switch (targetType)
            {
                case TooltipTargetType.Pointer:
                    _rectTr.position = UnityEngine.Input.mousePosition - _mouseOffsetPosition;
                    break;
                case TooltipTargetType.RectTransform:
                    _rectTr.PlaceOnSide(_state.ArrowTarget, _state.Alignment, _placementSettings);
                    break;
                case TooltipTargetType.ScreenPosition:
                    _rectTr.position = (Vector3)(_state.GetScreenPosition() + offset);
                    break;
                case TooltipTargetType.WorldPosition:
                    // WorldToScreenPoint carries depth in z, and the offset is added with z set to
                    // 0.
                    _rectTr.position = _camera.WorldToScreenPoint(_state.GetWorldPosition()) + offset.ToVector3xy0();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The arrow is hidden after clamping because the clamped tooltip no longer lines up
            // with its target.
            bool hasClamped = _rectTr.KeepInBounds(_bounds);
            
            if (_rectTr.Height() > _bounds.Height())
            {
                // A tooltip taller than the canvas is given an anchored y equal to the height
                // difference. For example, with a canvas of 1000 and a tooltip of 1200, y becomes
                // -200.
                float offset2 = _bounds.Height() - _rectTr.Height();
                _rectTr.anchoredPosition = new Vector2(_rectTr.anchoredPosition.x, offset2);
            }

            // Restores the pivot captured at the end of the last refresh.
            _rectTr.SetPivot(_pivot);
            
            Arrow.gameObject.SetActive(_showArrow && !hasClamped);
        }

        
        internal static void RefreshCurrentTooltip()
        {
            // The newest user wins; with an empty list, _activeTooltip and _state become null and
            // the tooltip hides.
            _activeTooltip = _tooltipsUsers.LastOrDefault();
            _state = _activeTooltip?.State;
            _placementSettings.Spacing = TooltipExtensions.StandardSpacing;

            HasActiveTooltip.Value = _activeTooltip != null;
            if(!HasActiveTooltip)
                return;

            // Rows from the previous tooltip are returned to the pool before the new content is
            // built.
            ClearRows();
            
            Text.gameObject.SetActive(_state.DrawingType == TooltipDrawingType.Text);

            // Text mode sizes its width to the text; rows mode leaves the width to SetRows, which
            // sets it explicitly.
            _rectTr.GetComponent<ContentSizeFitter>().horizontalFit = _state.DrawingType == TooltipDrawingType.Text ? ContentSizeFitter.FitMode.PreferredSize : ContentSizeFitter.FitMode.Unconstrained;
            switch (_state.DrawingType)
            {
                case TooltipDrawingType.Text:
                    Text.text = _activeTooltip.State.Text;
                    break;
                case TooltipDrawingType.Rows:
                    SetRows(_activeTooltip.State.TooltipRows);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // An Alignment of None has no side for the arrow to point from, so no arrow is shown.
            _showArrow = !_state.HideArrow && _state.Alignment != Alignment.None;
            _placementSettings.Arrow = _showArrow ? Arrow.rectTransform : null;

            // The side stripe is shown only when there is no arrow and the state has no row
            // content.
            bool showDetail = !_showArrow && !_state.TooltipRows.HasContent();
            
            Arrow.gameObject.SetActive(_showArrow);
            Detail.gameObject.SetActive(showDetail);
            // The left padding grows from 8 to 10 when the stripe is visible, to make room for it.
            _rectTr.GetComponent<HorizontalOrVerticalLayoutGroup>().padding = new RectOffset(8 + (showDetail ? 2 : 0), 8, 4, 4);
            
            _rectTr.SetPointerAlignment(_state.Alignment, _showArrow ? Arrow.rectTransform : null);
            // Cached so LateUpdate can restore it after placement each frame.
            _pivot = _rectTr.pivot;
        }

        private static void SetTooltipActive(bool active)
        {
            // The scale is set before each tween so the tween always starts from a known value:
            // showing grows from 0 to 1 with an overshoot, and hiding shrinks from 1 to 0, each
            // over 0.2 seconds.
            Fader.SetVisible(active);

            if (active)
            {
                _rectTr.localScale = Vector3.zero;
                _rectTr.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            }
            else
            {
                _rectTr.localScale = Vector3.one;
                _rectTr.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InQuint);
            }
        }
        
        #region Rows

        private static Vector2 _pivot;
        private static bool _showArrow;
        
        internal readonly List<LabeledSymbol> _activeRows = new List<LabeledSymbol>();
        [Space]
        [SerializeField] private LabeledSymbol _rowPrefab;
        internal Pool<LabeledSymbol> _rowPool;

        internal static void SetRows(ILabelPair[] rows)
        {
            // Fills rows from the pool in the order given, stops once MaxRows non-group rows are
            // active, then sets the width from measured text.
            ClearRows();

            // MaxRows is floor(Screen.height / 14); at a height of 1080 that gives 77.
            int max = MaxRows;
            foreach (var row in rows)
            {
                var r = _instance._rowPool.Get().Init(row, max);
                r.RectTr.SetParent(_rectTr);
                // Moving each row to the last sibling keeps the layout order the same as the array
                // order.
                r.RectTr.SetAsLastSibling();
                r.RectTr.localScale = Vector3.one;
                r.gameObject.SetActive(true);
                
                _instance._activeRows.Add(r);
                // The count is checked after Add, so the max-th non-group row is still shown;
                // group rows never count towards the limit.
                if (_instance._activeRows.Count(r => r.Type !=LabelPairType.Group) >= max)
                    break;
            }

            // Forces a layout pass so the padding and child sizes are current before the width is
            // worked out.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTr);
            var layout = _rectTr.GetComponent<VerticalLayoutGroup>();
            // The width is the measured row width plus horizontal padding plus 10, capped at
            // MaxWidth. For example, 180 + 8 + 8 + 10 = 206, which is below 300 and is used as is.
            float width = (rows.HasContent() ? GetMaxWidth(rows) : 0) + layout.padding.left + layout.padding.right + 10;
            _rectTr.SetDeltaWidth(Mathf.Min(MaxWidth, width));

            // Works out a width that covers nested groups. Each level takes its widest text, adds
            // 16 if any row has an icon or colour swatch, takes the larger of that and its groups'
            // results, then adds 8 per indent level and 20. For example, top rows of 100 with an
            // icon give 116; a group at level 1 whose widest item is 130 gives 130 + 8 + 20 = 158;
            // the result is max(116, 158) + 0 + 20 = 178.
            static float GetMaxWidth(ILabelPair[] allRows, int indentLevel = 0)
            {
                if(!allRows.HasContent())
                    return 0;

                float indentWidth = 8;
                
                bool hasIcon = allRows.HasAny(r => r.Type == LabelPairType.Color || r.Type == LabelPairType.Icon);
                
                string[] GetAllText(ILabelPair[] rows) => rows.Select(GetText).ToArray();
                // Content rows are measured with label and content joined; group and separator
                // rows count as empty text, and any other type throws.
                string GetText(ILabelPair pair) => pair.Type switch
                {
                    LabelPairType.Icon   => pair.Label,
                    LabelPairType.Color  => pair.Label,
                    LabelPairType.Content => pair.Label + ((LabelContentPair)pair).Content,
                    LabelPairType.Group => string.Empty,
                    LabelPairType.Separator => string.Empty,
                    _ => throw new ArgumentOutOfRangeException()
                };

                var allText = GetAllText(allRows);
                // Text is measured with the tooltip's own text component so that font and size
                // match what is drawn.
                var widths = TextSizeMeasurer.MeasureWidths(_instance._text, allText).ToArray();
                
                float result = widths.Max() + (hasIcon ? 16 : 0);

                var groups = allRows.Where(r => r.Type == LabelPairType.Group).Select(g => (LabelGroup)g).ToArray();
                
                float groupMaxWidth = 
                    groups.HasContent() 
                        ? 
                        groups.Select(g => GetMaxWidth(g.Items, indentLevel + 1)).Max() 
                        : 
                        0;

                return Mathf.Max(result, groupMaxWidth) +(indentLevel * indentWidth) + 20f;
            }
            

        }
        
        internal static void ClearRows()
        {
            // Puts every active row back in the pool and empties the list.
            _instance._activeRows.ReturnToPoolAndClear(_instance._rowPool);
        }

	    #endregion


        #region Shorthand Methods
        
	    /// <returns>A handle used to to remove the tooltip.</returns>
    	public static TooltipUser SetTooltip(TooltipState state)
		{
			return SetTooltipUser(new TooltipUser(state));
		}
		
		private static TooltipUser SetTooltipUser(TooltipUser tooltip)
		{
			// Added to the end, so the new tooltip takes over from whichever one was showing.
			_tooltipsUsers.Add(tooltip);
			RefreshCurrentTooltip();
			return tooltip;
		}

	    internal static void KillState(TooltipUser user)
	    {
		    // TooltipUser does not override equality, so this removes the given handle by
		    // reference. Removing one that is already gone changes nothing, and the refresh that
		    // follows keeps the same tooltip.
		    _tooltipsUsers.Remove(user);
		    RefreshCurrentTooltip();
	    }

		#endregion

    }
}
