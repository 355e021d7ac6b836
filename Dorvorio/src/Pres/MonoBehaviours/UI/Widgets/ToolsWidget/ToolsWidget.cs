/*
 * Builds the docked tool palette. InitWidget wires the fixed buttons and four expandable
 * ToolsWidgetGroup instances to ToolsManager tool activations, maps each ToolType to the button
 * that shows it, and subscribes to tool, tag, alignment, theme and edit-mode events. When
 * ToolsManager reports a new tool, SetButtonActive stores its type and RefreshActiveButtonColors
 * highlights the matching button. Docking callbacks feed SetLayout, which switches the grid
 * between rows and columns, and SetVisualAlignments, which realigns the groups and the tag
 * tooltip. Hovering the tag button rebuilds a grid of tag buttons from TagsManager and places it
 * by the current stick edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Input.Tools;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using Sentry;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.ToolsWidget {
    public class ToolsWidget : UiWidget {
        /// <summary>
        /// Built once in InitWidget and read by RefreshActiveButtonColors, so it is null until init
        /// has run.
        /// </summary>
        private Dictionary<ToolType, Button> _toolButtons;
        /// <summary>
        /// Last tool type passed to SetButtonActive; RefreshActiveButtonColors compares every
        /// mapped key against it.
        /// </summary>
        private ToolType _activeTool;
        [Space]
        [SerializeField] private Button _idleButton;
        [SerializeField] private ToolsWidgetGroup _selectionGroup;
        [SerializeField] private Button _tagButton;
        [SerializeField] private ToolsWidgetGroup _drawGroup;
        [SerializeField] private ToolsWidgetGroup  _rulersGroup;
        [SerializeField] private Button _eraserButton;
        [SerializeField] private Button _commentButton;
        [SerializeField] private ToolsWidgetGroup _screenshotGroup;

        [Header("Icons")]
        [SerializeField] private Sprite _boxSelectionSprite;
        [SerializeField] private Sprite _lassoSelectionSprite;
        [SerializeField] private Sprite _radiusSelectionSprite;
        [Space(2)]
        [SerializeField] private Sprite _dragDrawSprite;
        [SerializeField] private Sprite _clickDrawSprite;
        [Space(2)]
        [SerializeField] private Sprite _rulerSprite;
        [SerializeField] private Sprite _radiusRulerSprite;
        [SerializeField] private Sprite _autoRadiusRulerSprite;
        [Space(2)]
        [SerializeField] private Sprite _cameraSprite;
        [SerializeField] private Sprite _editSprite;

        [Space]
        [SerializeField] private EventTrigger _dataTypeSelectionTrigger;
        [SerializeField] private Image _dataTypeSelectionTriggerIcon;

        /// <summary>
        /// Fetched from the main canvas popups container in InitWidget, given to the selection
        /// group, and hidden whenever another group expands.
        /// </summary>
        private IncludeDataTypesPopup _selectionDatatypesPopup;
        /// <summary>
        /// Kept so SetVisualAlignments can change the tag tooltip's alignment after the dock edge
        /// moves.
        /// </summary>
        private TooltipState _tagsTooltipState;

        /// <summary>
        /// Points at the Widgets button of the main taskbar menu bar.
        /// </summary>
        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton(nameof(WidgetType.Widgets));
        /// <summary>
        /// Looked up with GetComponent on every access, so SetLayout edits the grid on this same
        /// object.
        /// </summary>
        private GridLayoutGroup List => GetComponent<GridLayoutGroup>();
        /// <summary>
        /// Either 1 or 0.5, set by SetHasDataTypes; it starts at 1 so the trigger icon is fully
        /// opaque before the popup reports anything.
        /// </summary>
        private float _hasDataTypesButtonAlpha = 1;
        /// <summary>
        /// A new array is built on each access; its order only sets the order in which groups are
        /// hidden, themed and aligned.
        /// </summary>
        private ToolsWidgetGroup[] _groups => new[] { _selectionGroup, _drawGroup, _rulersGroup, _screenshotGroup };
        protected override UiWidget InitWidget () {
            // set first sibling so it doesn't overlap group widgets
            Controller.transform.SetAsFirstSibling();
            
            var tools = ToolsManager.Instance;

            _idleButton.onClick.AddListener(tools.CancelTool);
            _tagButton.onClick.AddListener(() => tools.ActivateTool(new TagTool()));

            // Both are set on the type, so every group instance shares them; OnGroupExpanded then
            // keeps at most one group open.
            ToolsWidgetGroup.Widget = this;
            ToolsWidgetGroup.OnSetVisible = OnGroupExpanded;

            _selectionDatatypesPopup = AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<IncludeDataTypesPopup>();
            _selectionDatatypesPopup.AddTrigger(_dataTypeSelectionTrigger, AssignIncludeDataTypesPopup);
            // Dims the filter trigger whenever the popup's data-type availability changes.
            _selectionDatatypesPopup.HasDataTypes.OnChanged += SetHasDataTypes;

            _selectionGroup.Init(new[] {
                new LabeledAction("Box selection", _boxSelectionSprite, () => tools.ActivateTool(new BoxSelectionTool())),
                new LabeledAction("Radius selection", _radiusSelectionSprite, () => tools.ActivateTool(new RadiusSelectionTool()))
            }, _selectionDatatypesPopup);

            _drawGroup.Init(new[] {
                new LabeledAction("Drag draw", _dragDrawSprite, () => tools.ActivateTool(new DragDrawTool())),
                new LabeledAction("Click draw", _clickDrawSprite, () => tools.ActivateTool(new ClickDrawTool()))
            }, null);

            _rulersGroup.Init(new[] {
                new LabeledAction("Ruler", _rulerSprite, () => tools.ActivateTool(new RulerTool())), 
                new LabeledAction("Radius ruler", _radiusRulerSprite, () => tools.ActivateTool(new RadiusRulerTool()))
            }, null);
            
            _screenshotGroup.Init(new[] {
                new LabeledAction("Take screenshot", _cameraSprite, () => AppManagers.UiManager.Instance.TakeScreenshot()),
                new LabeledAction("Screenshot settings", _editSprite, () => PreferencesModal.OpenAtTab(Tab.Screenshots))
            }, null);
            
            // Indices 0 and 1 pair with the first and second actions passed to each group's Init
            // above, so both lists must keep the same order. The screenshot group has no entry
            // because its actions activate no tool.
            _toolButtons = new Dictionary<ToolType, Button> {
                { ToolType.Idle, _idleButton},
                { ToolType.SelectBox, _selectionGroup.Buttons[0] },
                { ToolType.SelectRadius, _selectionGroup.Buttons[1] },
                { ToolType.Tag, _tagButton },
                { ToolType.DragDraw, _drawGroup.Buttons[0] },
                { ToolType.ClickDraw, _drawGroup.Buttons[1] },
                { ToolType.Ruler, _rulersGroup.Buttons[0] },
                { ToolType.Radius, _rulersGroup.Buttons[1] },
                { ToolType.Eraser, _eraserButton },
                { ToolType.Comment, _commentButton }
            };
            
            // create tag tooltips
            _dataTypeSelectionTrigger.transform.SetAsLastSibling();
            var tagButtonRectTr = _tagButton.RectTr();
            _tagsTooltipState = TooltipState.PointToRectTransform("Tags", tagButtonRectTr, Alignment.Left);
            tagButtonRectTr.SetTooltip(_tagsTooltipState);
            // The one-argument ShowTagSubMenu overload is passed as the hover callback, so hover
            // always animates the fade.
            _tagButton.gameObject.AddComponent<EventTrigger>().SetHoverEvents(ShowTagSubMenu);

            // Child 0 of the tag button is its icon; it follows the active tag so the button shows
            // which tag TagTool will use.
            TagsManager.Instance.OnActiveTagChange += tag => 
                tagButtonRectTr.GetChild(0).GetComponent<Image>().sprite = tag.GetSpriteFromId();
            
            // Starts the submenu hidden with no fade, building it once against the initial tag
            // list.
            ShowTagSubMenu(false, false);

            VisualAlignment.OnChanged += SetVisualAlignments;
            // Applied once with the current value, because OnChanged only fires on later changes.
            SetVisualAlignments(VisualAlignment.Value);

            // listen to docking
            OnStick += SetLayout;
            // Passing None makes SetLayout return at its switch, so unsticking leaves the grid as
            // it was and does not restick.
            OnUnstick += () => SetLayout(CornerAlignment.None);
            OnOpenUpdated += (open) => {
                if(open) {
                    // needs a frame to update the size of the panel
                    InputHandler.Instance.CallNextFrame(() => {
                        // AutoStick runs before the refresh so SetVisualAlignments reads the new
                        // stick edge.
                        AutoStick();
                        RefreshVisualAlignments();
                    }, 1);
                    return;
                }
                
                // Closing the widget cancels whatever tool was active, so no tool stays active
                // without its palette.
                tools.CancelTool();
            };
            
            tools.OnNewToolReady += SetActiveToolIndicator;
            tools.IsInEditMode.OnChanged += OnEditModeActiveChanged;

            // Paints the current theme and, through RefreshActiveButtonColors, the tool chosen by
            // any SetButtonActive call made before init.
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);

            OnDestroying += () => {
                // The unsubscribe only runs when tools converts to true.
                if (tools)
                    tools.OnNewToolReady -= SetActiveToolIndicator;
            };

            return this;
        }

        protected override void SetThemeInherited(IUiStyle style) {
            // Sets the background color before the buttons and groups are recolored.
            MatchAlignmentBg.color = style.UiDark;
            RefreshActiveButtonColors();
            foreach (var group in _groups)
                group.SetTheme(style);
            
            // theme tags button
            _tagButton.transform.GetChild(1).GetComponent<Image>().color = style.UiDark;
            
            // Multiplies in the stored alpha so a theme change keeps the dimmed state set by
            // SetHasDataTypes.
            _dataTypeSelectionTriggerIcon.color = style.IconColor.Alpha(_hasDataTypesButtonAlpha);
        }
        
        /// Lays the tools out in rows when docked to the top or bottom of the map and in columns when docked to the sides.
        private void SetLayout(CornerAlignment alignment) {
            // Corner docking keeps the current layout; only single edges switch between rows and
            // columns.
            if(AlignmentUtils.IsCorner(alignment)) return;

            const int layoutPadding = 10;
            // Ten units left and right with one unit top and bottom, used for a horizontal strip;
            // paddingForRows swaps these for a vertical strip.
            var paddingForColumns = new RectOffset(layoutPadding, layoutPadding, 1, 1);
            var paddingForRows = new RectOffset(1, 1, layoutPadding, layoutPadding);
            switch (alignment.GetAlignment()) {
                case Alignment.None:
                    return;
                case Alignment.Top:
                    // Top and bottom docking set the same row constraint and padding.
                    List.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    List.padding = paddingForColumns;
                    break;
                case Alignment.Bottom:
                    List.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    List.padding = paddingForColumns;
                    break;
                case Alignment.Left:
                    List.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    List.padding = paddingForRows;
                    break;
                case Alignment.Right:
                    List.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    List.padding = paddingForRows;
                    break;
            }
            
            // stick again to reposition since grid layout might have changed height
            StickToOnFrameEnd(alignment, true);
        }

        /// <summary>
        /// Registered as ToolsWidgetGroup.OnSetVisible; it hides every other group and the
        /// data-types popup so only the shown group stays open.
        /// </summary>
        private void OnGroupExpanded(ToolsWidgetGroup group) {
            foreach (var other in _groups)
                if(other != group)
                    other.Hide();
            _selectionDatatypesPopup.Hide();
        }
        
        /// <summary>
        /// Used when the tag submenu opens or closes, so hovering the tag button collapses any
        /// expanded group.
        /// </summary>
        private void HideAllGroups() {
            foreach (var other in _groups)
                other.Hide();
        }

        private void SetActiveToolIndicator (DorvorioTool tool) => SetButtonActive(tool.Type);
        
        /// <summary>
        /// Defaults to Idle, so a call without arguments highlights the idle button.
        /// </summary>
        public void SetButtonActive(ToolType toolType = ToolType.Idle) {
            _activeTool = toolType;
            // SetButtonActive may be called before InitWidget has filled _toolButtons; the chosen
            // tool is stored and then painted by SetThemeInherited during init.
            if(_isInited)
                RefreshActiveButtonColors();
        }
        
        /// <summary>
        /// For each button the first key mapped to it is looked up and compared with _activeTool.
        /// For example, with _activeTool set to Ruler only _rulersGroup.Buttons[0] gets Highlight
        /// and every other button gets Main.
        /// </summary>
        private void RefreshActiveButtonColors() {
            foreach (var button in _toolButtons.Values) {
                var tool = _toolButtons
                    .Where(pair => pair.Value == button)
                    .Select(pair => pair.Key)
                    .FirstOrDefault();
                var isSelected = tool == _activeTool;
                button.SetSelectableColors(isSelected ? SelectableStyle.Highlight : SelectableStyle.Main);
            }
        }
        
        public override WidgetPrefs GetDefaultPrefs() => new(true, false, new Vector2(0, 0.5f));

        private void ShowTagSubMenu(bool show) => ShowTagSubMenu(show, true);
        private void ShowTagSubMenu(bool show, bool tween) {
            HideAllGroups();

            var subMenuRectTr = _tagButton.transform.GetChild(1).RectTr();
            var subMenuCanvasGroup = subMenuRectTr.GetComponent<CanvasGroup>();
            // Without tween the fade duration is 0 instead of 0.2 seconds.
            subMenuCanvasGroup.DOFade(show ? 1 : 0, tween ? 0.2f : 0);
            // Raycasts follow visibility so a hidden submenu cannot catch clicks meant for the
            // map.
            subMenuCanvasGroup.blocksRaycasts = show;

            var subMenuLayout = subMenuRectTr.GetComponent<GridLayoutGroup>();
            var tags = TagsManager.Instance.Tags.ToArray();
            // Sets the grid to ceil(sqrt(n)) rows or columns, giving a roughly square block: 5
            // tags give sqrt(5) ≈ 2.24, so 3; 9 tags give 3; 0 tags give 0.
            subMenuLayout.constraintCount = Mathf.CeilToInt(Mathf.Sqrt(tags.Length));

            // clear tags
            foreach (Transform oldTagButton in subMenuLayout.transform)
                Destroy(oldTagButton.gameObject);
            // create buttons for tags
            foreach (var tag in tags) {
                // Buttons are rebuilt on every show or hide, so tags added or removed in
                // TagsManager appear on the next hover.
                var btn = UiSetupProvider.NewButtonObject("TagButton", subMenuLayout.RectTr(), tag.GetSpriteFromId());
                btn.SetTintedSelectableColor(tag.Color);
                // Each button captures its own tag, makes it active, and then starts a fresh
                // TagTool.
                btn.onClick.AddListener(() => {
                    TagsManager.Instance.SetActiveTag(tag);
                    ToolsManager.Instance.ActivateTool(new TagTool());
                });
            }

            // position
            switch (StickAlignment) {
                // Each dock edge pairs an anchor point with a pivot corner so the submenu opens
                // away from that edge. Top and bottom use a fixed row count, while the sides use a
                // fixed column count.
                case CornerAlignment.Top:
                case CornerAlignment.TopLeft:
                case CornerAlignment.TopRight:
                    subMenuRectTr.SetAnchors(Vector2.zero, false);
                    subMenuRectTr.pivot = Vector2.up;
                    subMenuLayout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    break;
                case CornerAlignment.Bottom:
                case CornerAlignment.BottomLeft:
                case CornerAlignment.BottomRight:
                    subMenuRectTr.SetAnchors(Vector2.up, false);
                    subMenuRectTr.pivot = Vector2.zero;
                    subMenuLayout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    break;
                case CornerAlignment.Left:
                    subMenuRectTr.SetAnchors(Vector2.one, false);
                    subMenuRectTr.pivot = Vector2.up;
                    subMenuLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    break;
                case CornerAlignment.Right:
                    subMenuRectTr.SetAnchors(Vector2.up, false);
                    subMenuRectTr.pivot = Vector2.one;
                    subMenuLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    break;
                // With no stick edge the anchors, pivot and constraint stay as they were; only the
                // position below is reset.
                case CornerAlignment.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The submenu background copies this widget's sprite so both panels look the same.
            var target = GetComponent<Image>().sprite;
            // Zeroing the offset puts the pivot exactly on the anchor chosen above.
            subMenuRectTr.anchoredPosition = Vector2.zero;
            subMenuLayout.GetComponent<Image>().sprite = target;
        }

        private void RefreshVisualAlignments() => SetVisualAlignments(VisualAlignment);

        private void SetVisualAlignments(CornerAlignment alignment) {
            
            // Maps the dock edge to the tag tooltip side: None and Left give Left, Top and Bottom
            // give Top, and Right gives Right.
            Alignment GetTagTooltipAlignment() {
                switch (alignment.GetAlignment()) {
                    case Alignment.None:
                    case Alignment.Left:
                        return Alignment.Left;
                    case Alignment.Top:
                    case Alignment.Bottom:
                        return Alignment.Top;
                    case Alignment.Right:
                        return Alignment.Right;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            
            var target = GetComponent<Image>().sprite;
            
            // The groups are aligned from StickAlignment, while the tooltip uses the alignment
            // argument.
            foreach (var group in _groups) 
                group.SetAlignment(StickAlignment.GetAlignment(), target);

            _tagsTooltipState.Alignment = GetTagTooltipAlignment();
        }

        /// <summary>
        /// Edit mode fades the palette to half opacity and blocks both clicks and interaction until
        /// edit mode ends.
        /// </summary>
        private void OnEditModeActiveChanged(bool editActive) {
            CanvasGroup.blocksRaycasts = !editActive;
            CanvasGroup.interactable = !editActive;
            CanvasGroup.alpha = editActive ? 0.5f : 1f;
        }
        private void SetHasDataTypes(bool hasDataTypes) {
            // The alpha is kept in a field so SetThemeInherited can reapply it after a theme change resets
            // the icon color.
            _hasDataTypesButtonAlpha = hasDataTypes ? 1f : 0.5f;
            // When no data types are present the trigger stops receiving pointer events, so the
            // popup cannot be opened.
            _dataTypeSelectionTrigger.GetComponent<Image>().raycastTarget = hasDataTypes;
            _dataTypeSelectionTriggerIcon.SetAlpha(_hasDataTypesButtonAlpha);
        }

        /// <summary>
        /// The popup's change callback is assigned when the trigger registered in InitWidget fires,
        /// rather than once at init, and then routes included-type changes to the selection tool
        /// filter.
        /// </summary>
        private void AssignIncludeDataTypesPopup() => _selectionDatatypesPopup.OnIncludedChanged = SelectionManager.Instance.SetSelectionToolFilter;
    }
}
