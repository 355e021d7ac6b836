/*
 * Provides one group of the tools widget: a main button showing the current tool and a fading
 * layout of buttons, one per action in the group. Hovering the group shows the layout, and leaving
 * it hides the layout unless the child popup is hovered. Choosing an item makes it the main
 * button's action and runs it. Each show or hide first realigns the layout from the widget's
 * current stick side, which sets the grid direction, pivot, padding and tooltip and popup sides,
 * so the static Widget must be set before Init. While the layout is visible, a click outside it
 * and outside the child popup hides it.
 */
using System;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Self_Reference_Lib.Unity.RoundedUI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.ToolsWidget
{
    public class ToolsWidgetGroup : MonoBehaviour
    {
        private RectTransform _rectTr;
        [SerializeField] private Button _activeActionButton;
        [SerializeField] private GridLayoutGroup _layoutGroup;
        [SerializeField] public RectTransform _layoutRectTr;
        [SerializeField] private RoundedRect _background;
        [SerializeField] private FadeableElement _layoutFader;
        private HoverActionController _hoverController;
        private TooltipState _mainButtonTooltipState;
        private TooltipState[] _groupTooltipStates;


        /// <summary>
        /// Looks up the RectTransform on first use and caches it.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        /// <summary>
        /// The dorvorio tools widget that this object belongs to
        /// </summary>
        public static ToolsWidget Widget;

        /// <summary>
        /// Action to call when setting the group visible
        /// </summary>
        public static Action<ToolsWidgetGroup> OnSetVisible;

        /// <summary>
        /// Item buttons cloned in Init, in the same order as the actions; SetTheme and SetAlignment
        /// walk this array.
        /// </summary>
        public Button[] Buttons = new Button[0];

        // When group is shown, it needs to be aware of the child popup because it affects the hover logic
        private PopupPanel _childPopup;
        private const int Padding = 5;
        public RectTransform ButtonsLayout => _layoutGroup.RectTr();


        /// <summary>
        /// Actions are taken in order; the first becomes the main button's action without being
        /// run.
        /// </summary>
        public void Init(LabeledAction[] actions, PopupPanel childPopup = null)
        {
            // Setup the hover logic
            _hoverController = gameObject.EnsureComponent<HoverActionController>();
            // Pointer enter calls Show and pointer exit calls TryHide, so the layout stays open
            // while the child popup is hovered.
            _hoverController.Init(Show, 0, TryHide);
            
            // One tooltip state is shared by the main button; AssignAction changes its text rather
            // than making a new one.
            _mainButtonTooltipState = TooltipState.PointToRectTransform(String.Empty,
                _activeActionButton.RectTr(), Alignment.Left);
            
            // Instantiate a button in the container layout for every item of this group and setup the action
            Buttons = new Button[actions.Length];
            _groupTooltipStates = new TooltipState[actions.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                var action = actions[i];
                // Each item is a clone of the main button, so it shares that button's look and
                // needs its icon and click handler replaced.
                var button = Instantiate(_activeActionButton, _layoutGroup.transform);
                button.transform.GetChild(0).GetComponent<Image>().sprite = action.Icon;
                button.onClick.RemoveAllListeners();
                // action is a local of this iteration, so each lambda keeps its own action and not
                // the last one.
                button.onClick.AddListener(() => SetCurrent(action));
                Buttons[i] = button;
                var rectTr = button.RectTr();
                _groupTooltipStates[i] = TooltipState.PointToRectTransform(action.Label, rectTr, Alignment.Top);
                rectTr.SetTooltip(_groupTooltipStates[i]);
            }

            // false shows the first action on the main button without running it at startup.
            SetCurrent(actions.FirstOrDefault(), false);

            // Hide calls SetAlignment, so Buttons and the tooltip states must exist before it;
            // HideImmediate then skips the fade.
            Hide();
            _layoutFader.HideImmediate();
            // A count of 1 makes the grid a single row or column, whichever constraint
            // SetAlignment chooses.
            _layoutGroup.constraintCount = 1;

            _childPopup = childPopup;

            // Styling waits until the theme is ready; the callback runs then, or at once if it
            // already is.
            ApplicationSettings.CallOnThemeInitialized(theme => SetTheme(theme.UiStyle));
        }

        private void SetCurrent(LabeledAction action, bool callAction = true)
        {
            // The main button's click becomes this action, so later clicks repeat the last chosen
            // tool.
            AssignAction(_activeActionButton, action);
            if (callAction) action.CallAction();
        }

        private void AssignAction(Button button, LabeledAction action)
        {
            // Drops the previous action's handler, so a click runs only the current action.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => action.CallAction());
            button.transform.GetChild(0).GetComponent<Image>().sprite = action.Icon;
            _mainButtonTooltipState.Text = action.Label;
            // The tooltip is set again so it shows the new label.
            button.RectTr().SetTooltip(_mainButtonTooltipState);
        }

        public void SetTheme(IUiStyle style)
        {
            _background.fillColor = style.UiDark;
            StyleButton(_activeActionButton);

            foreach (var button in Buttons)
            {
                StyleButton(button);
            }

            void StyleButton(Button button)
            {
                // Removes the sprite from the button's own image so only the icon child and the
                // selectable colors show.
                button.GetComponent<Image>().sprite = null;
                button.transform.GetChild(0).GetComponent<Image>().color =
                    style.IconColor;
                button.SetSelectableColors(SelectableStyle.Dark);
            }
        }

        /// <summary>
        /// backgroundShape is not read here; SetVisible passes null.
        /// </summary>
        public void SetAlignment(Alignment alignment, Sprite backgroundShape)
        {
            _background.CornerBoxRadius = ToolsWidget.GetBoxRadius(alignment.GetCornerAlignment());

            // The layout is anchored to the opposite side from where the widget sticks, so it
            // opens toward the inside of the screen.
            if (alignment != Alignment.None)
                _layoutRectTr.SetAnchorAlignment(alignment.Opposite());

            // Styling of child tooltips
            var tooltipAlignment = Alignment.Top;
            var popupAlignment = Alignment.Right;
            
            // Top or bottom sticking makes the layout a row, so item tooltips go to the Left; left
            // or right sticking makes it a column, so they go to the Top.
            Alignment GetItemTooltipAlignment()
            {
                switch (alignment)
                {
                    case Alignment.None:
                        return Alignment.None;
                    case Alignment.Top:
                    case Alignment.Bottom:
                        return Alignment.Left;
                    case Alignment.Left:
                    case Alignment.Right:
                        return Alignment.Top;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
                }
            }
            
            switch (alignment)
            {
                // None returns early, so the grid, item tooltips, offset and child popup keep
                // their previous settings.
                case Alignment.None:
                {
                    _mainButtonTooltipState.Alignment = Alignment.Left;
                    tooltipAlignment = Alignment.Top;
                    return;
                }
                // Stuck to the top: a single horizontal row with its pivot at the top edge and 5
                // padding below it.
                case Alignment.Top:
                {
                    _layoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    _layoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
                    _layoutGroup.startCorner = GridLayoutGroup.Corner.UpperLeft;
                    _layoutRectTr.pivot = new Vector2(0.5f, 1f);
                    _layoutGroup.padding = new RectOffset(0,0,0,Padding);
                    _mainButtonTooltipState.Alignment = Alignment.Top;
                    tooltipAlignment = Alignment.Left;
                    popupAlignment = Alignment.Right;
                    break;
                }
                case Alignment.Bottom:
                {
                    _layoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    _layoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
                    _layoutGroup.startCorner = GridLayoutGroup.Corner.LowerLeft;
                    _layoutRectTr.pivot = new Vector2(0.5f, 0f);
                    _layoutGroup.padding = new RectOffset(0,0,Padding,0);
                    _mainButtonTooltipState.Alignment = Alignment.Top;
                    tooltipAlignment = Alignment.Left;
                    popupAlignment = Alignment.Right;
                    break;
                }
                case Alignment.Left:
                {
                    _layoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    _layoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
                    _layoutGroup.startCorner = GridLayoutGroup.Corner.UpperLeft;
                    _layoutRectTr.pivot= new Vector2(0f, 0.5f);
                    _layoutGroup.padding = new RectOffset(0,Padding,0,0);
                    _mainButtonTooltipState.Alignment = Alignment.Left;
                    tooltipAlignment = Alignment.Top;
                    popupAlignment = Alignment.Right;
                    break;
                }
                
                // Only the right side flips the popup to the Left, since popups open Right in
                // every other case.
                case Alignment.Right:
                {
                    _layoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    _layoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
                    _layoutGroup.startCorner = GridLayoutGroup.Corner.UpperRight;
                    _layoutRectTr.pivot = new Vector2(1f, 0.5f);
                    _layoutGroup.padding = new RectOffset(Padding,0,0,0);
                    _mainButtonTooltipState.Alignment = Alignment.Right;
                    tooltipAlignment = Alignment.Top;
                    popupAlignment = Alignment.Left;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
            
            foreach (var state in _groupTooltipStates)
            {
                state.Alignment = tooltipAlignment;
            }
            // The offset is reset after the pivot change so the layout lines up with its new
            // anchor.
            _layoutRectTr.ResetOffset();

            if (_childPopup != null)
                _childPopup.PreferredAlignment = popupAlignment;

            var itemTooltipAlignment = GetItemTooltipAlignment();
            
            foreach (var btn in Buttons)
            {
                // Tooltip view parameters
                btn.EnsureComponent<TooltipHoverElement>().State.Alignment = itemTooltipAlignment;
            }
        }


        /// <summary>
        /// Hover entry calls Show; there is no delay before the layout shows.
        /// </summary>
        private void Show() => SetVisible(true);

        public void Hide() => SetVisible(false);

        /// <summary>
        /// Keeps the layout open while the pointer is on the child popup, since leaving the group
        /// for it would otherwise close both.
        /// </summary>
        private void TryHide()
        {
            if (_childPopup != null && _childPopup.IsHovered) return;
            Hide();
        }

        private void SetVisible(bool visible)
        {
            // Realigns on every show or hide, so a change of the widget's stick side is applied
            // the next time this group opens.
            SetAlignment(Widget.StickAlignment.GetAlignment(), null);
            _layoutFader.SetVisible(visible);
            
            if (visible)
            {
                // Tweak boundaries for click outside in case child popup is displayed
                InputHandler.Instance.SetClickOutside(Hide, _layoutRectTr, _childPopup?.RectTr());
                OnSetVisible?.Invoke(this);
            }
            else
            {
                // Hiding the group also closes the child popup, so it does not stay open without
                // its parent.
                _childPopup?.SetVisibleForced(false, true);
            }
        }
    }
}
