/*
 * Turns one menu-row description into a visible row. Init resets the reused row and shows only the
 * parts its row type needs: icon, toggle, text, separator or submenu arrow. It then sizes the row
 * and wires its click behaviour, and SetTheme colours it afterwards; Init must run first because
 * SetTheme reads the stored row without a null check. Action, toggle and link rows raise OnAction
 * before their own action, while submenu rows hand the shared trigger to a popup panel and report
 * the opened popup through OnShowSubMenu. The subscribed and assigned popups are kept so that a
 * later Init or disabling the row can undo them.
 */
using System;
using DG.Tweening.Core;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.WebGlUtils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout
{
    public class OptionItem : MonoBehaviour
    {
        private RectTransform _rectTr;

        /// <summary>
        /// Looked up on first use and cached; Init uses it to set the row height and, for text
        /// rows, the width to measure against.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        [SerializeField] private Image _icon;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Image _separatorLine;
        [SerializeField] private Image _subMenuIndicator;
        [SerializeField] private Button _button;
        [SerializeField] private UnityEngine.EventSystems.EventTrigger _trigger;

        /// <summary>
        /// Row passed to the last Init; SetTheme and SyncToggle read it.
        /// </summary>
        private IMenuRow _rowData;
        private bool _isSubMenu;

        /// <summary>
        /// Height of clickable rows when no other height is passed, and the minimum height of text
        /// rows.
        /// </summary>
        public const float StandardHeight = 16f;
        public const float SpacingHeight = 4f;
        /// <summary>
        /// Left text margin kept free when the row has an icon or a toggle; otherwise the margin is
        /// 2.
        /// </summary>
        public const float IconSpace = 18f;

        /// <summary>
        /// Popup last opened from this row; OnDisable hides it if this row is still its user.
        /// </summary>
        private PopupPanel _assignedPopup;
        public Action<PopupPanel> OnShowSubMenu;

        public Action OnAction;

        /// <summary>
        /// Popup whose trigger list holds _trigger, so Clear can remove it on the next Init.
        /// </summary>
        PopupPanel _subscribedPopup;

        /// <summary>
        /// Returns this so it can be chained after taking the item from a pool; baseRowHeight sets
        /// the height of clickable rows and the right margin left for the submenu arrow.
        /// </summary>
        public OptionItem Init(IMenuRow rowData, Alignment align, float baseRowHeight = StandardHeight)
        {
            // Detaches from any submenu popup the previous row subscribed to, before the new row
            // is applied.
            Clear();
            _rowData = rowData;
            name = rowData.Label.IsNullOrWhitespace() ? "--" : rowData.Label;

            bool isToggleAction = rowData.RowType == MenuRowType.ToggleAction;
            // Toggle rows keep icon space for the toggle graphic even without an icon sprite.
            bool hasIcon = rowData.Icon != null || isToggleAction;

            _isSubMenu = rowData.RowType == MenuRowType.SubMenu;
            bool hasButton = rowData.RowType == MenuRowType.Action || isToggleAction ||
                             rowData.RowType == MenuRowType.OpenUrlAction || rowData.RowType == MenuRowType.SubMenu;

            _button.enabled = hasButton;
            // The trigger stays off unless the row is a link or submenu row; those cases enable it
            // below.
            _trigger.enabled = false;
            _icon.gameObject.SetActive(rowData.Icon != null);
            _text.gameObject.SetActive(rowData.RowType != MenuRowType.Spacing);
            _separatorLine.gameObject.SetActive(rowData.RowType == MenuRowType.Spacing);
            _toggle.gameObject.SetActive(isToggleAction);
            _subMenuIndicator.gameObject.SetActive(_isSubMenu);

            // Example: a submenu row with an icon at base height 16 gets a left margin of 18 and a
            // right margin of 16.
            _text.margin = new Vector4(hasIcon ? IconSpace : 2, 0f, _isSubMenu ? baseRowHeight : 0f, 0f);
            _text.rectTransform.Stretch();
            RectTr.sizeDelta = Vector2.up * RowHeight();

            _icon.sprite = rowData.Icon;
            _text.text = rowData.Label;
            // Text rows use a fixed 12-point bold wrapped style; other rows take the theme's
            // regular text size.
            _text.fontSize = rowData.RowType == MenuRowType.Text ? 12 : ApplicationSettings.Theme.UiStyle.TextStyling.Styles[TextType.Regular].FontSize;
            _text.fontWeight = rowData.RowType == MenuRowType.Text ? FontWeight.Bold : FontWeight.Regular;
            _text.enableWordWrapping = rowData.RowType == MenuRowType.Text;

            // Pooled rows reuse the same button and toggle, so old listeners (and the link an
            // earlier row opens on pointer down) are removed before new ones are added; otherwise
            // a click would fire every earlier row's action.
            _button.onClick.RemoveAllListeners();
            _toggle.onValueChanged.RemoveAllListeners();
            if (_button.TryGetComponent(out UnityEngine.EventSystems.EventTrigger linkTrigger)) linkTrigger.RemoveAllTriggerEvents();
            
            bool isWellLogs = rowData.Label == "Well logs";
            // The row labelled "Well logs" gets its icon mirrored horizontally and turned 90
            // degrees; every other row resets scale and rotation, which a reused row needs.
            _icon.rectTransform.localScale = new Vector3(isWellLogs ? -1 : 1, 1, 1);
            _icon.rectTransform.localEulerAngles = Vector3.back * (isWellLogs ? 90 : 0);

            switch (rowData.RowType)
            {
                case MenuRowType.Spacing:
                    var spacingRow = (MenuRowSpacing)rowData;
                    // Spacing rows of any other spacing type keep the separator hidden and only
                    // leave a gap.
                    _separatorLine.gameObject.SetActive(spacingRow.SpacingType == MenuRowSpacingType.SeparatorLine);
                    break;
                case MenuRowType.Text:
                    break;
                case MenuRowType.Action:
                    var option = rowData as LabeledAction;
                    _button.targetGraphic = _text;
                    _button.onClick.AddListener(() =>
                    {
                        OnAction?.Invoke();
                        option.CallAction();
                    });
                    break;
                case MenuRowType.ToggleAction:
                    var toggleAction = (LabeledToggleAction)rowData;
                    SyncToggle();
                    _button.onClick.AddListener(() =>
                    {
                        OnAction?.Invoke();
                        // The new value is the opposite of what the toggle shows; SyncToggle then
                        // reads the stored value back, so the toggle reflects what SetValue kept.
                        toggleAction.SetValue(!_toggle.isOn);
                        SyncToggle();
                    });
                    break;
                case MenuRowType.OpenUrlAction:
                    var urlAction = (UrlAction)rowData;
                    _trigger.enabled = true;
                    _button.OpenURLOnClick(urlAction.Url);
                    _button.onClick.AddListener(() => OnAction?.Invoke());
                    break;
                case MenuRowType.SubMenu:
                    var subMenu = (SubMenu)rowData;
                    _button.targetGraphic = _subMenuIndicator;
                    _trigger.enabled = true;
                    var subPopup = subMenu.GetSubMenuPopupPanel();
                    // Removing first keeps the same trigger from being registered twice with this
                    // popup.
                    subPopup.RemoveTrigger(_trigger, true);
                    subPopup.AddTrigger(_trigger, () =>
                    {
                        var popup = subPopup;
                        // With Alignment.None the popup keeps its own preferred alignment.
                        if (align != Alignment.None)
                            popup.PreferredAlignment = align;
                        // The popup is recorded before the submenu's own handler runs, so
                        // OnDisable can hide it later.
                        OnAssignedPopup(popup);
                        subMenu.OnShowSubMenu(popup);
                    });
                    _subscribedPopup = subPopup;
                    break;
                default:
                    // Any other row type throws, naming the type.
                    throw new NotImplementedException(rowData.RowType.ToString());
            }

            return this;

            // Text rows are measured at the current row width and clamped to 16..50: a measured 70
            // becomes 50, and 10 becomes 16.
            float RowHeight() =>
                _rowData.RowType switch
                {
                    MenuRowType.Spacing => SpacingHeight,
                    MenuRowType.Text => Mathf.Clamp(TextSizeMeasurer.MeasureHeight(_text, _rowData.Label, RectTr.Width()),
                        StandardHeight, 50),
                    MenuRowType.Action => baseRowHeight,
                    MenuRowType.ToggleAction => baseRowHeight,
                    MenuRowType.OpenUrlAction => baseRowHeight,
                    MenuRowType.SubMenu => baseRowHeight,
                    _ => throw new ArgumentOutOfRangeException()
                };
        }

        /// <summary>
        /// Colours every part whether or not it is shown, then overrides the text look for header
        /// and note rows.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _icon.preserveAspect = true;
            _icon.color = style.IconColor;

            _toggle.StyleToggle(style);
            _text.StyleText();
            _button.StyleLink(_text, style);
            _subMenuIndicator.color = style.IconColor;
            _separatorLine.color = style.IconColor.Alpha(0.5f);
            // Clears italics left over from a note row before the per-type styling is applied.
            _text.fontStyle = FontStyles.Normal;
            if (_rowData.RowType == MenuRowType.Text)
            {
                switch (((MenuRowText)_rowData).TextType)
                {
                    case MenuRowTextType.Header:
                        _text.color = style.UiBlue;
                        break;
                    case MenuRowTextType.Note:
                        _text.fontStyle = FontStyles.Italic;
                        _text.SetAlpha(0.8f);
                        break;
                    default:
                        // Text rows with any other text type throw.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        void OnAssignedPopup(PopupPanel popup)
        {
            _assignedPopup = popup;
            OnShowSubMenu?.Invoke(popup);
        }

        [UsedImplicitly]
        void OnEnable()
        {
            SyncToggle();
        }

        [UsedImplicitly]
        void OnDisable()
        {
            // Hides the popup only while this row's trigger is still its current user, so a popup
            // since taken over by another row stays open.
            if (_assignedPopup != null && _assignedPopup.CurrentUser == _trigger.gameObject)
            {
                _assignedPopup.Hide();
            }
        }

        void SyncToggle()
        {
            // Non-toggle rows, and an item not yet initialised, are ignored.
            if (_rowData is not LabeledToggleAction toggleAction) return;
            // Sets the value without firing onValueChanged, then refreshes the toggle's
            // sprite-swap component to match.
            _toggle.SetIsOnWithoutNotify(toggleAction.GetCurrentValue());
            _toggle.GetComponent<ToggleButtonSpriteSwap>().RefreshSprites();
        }


        void Clear()
        {
            if (_subscribedPopup != null)
            {
                _subscribedPopup.RemoveTrigger(_trigger, true);
                _subscribedPopup = null;
            }
        }
    }
}
