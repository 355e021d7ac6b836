/*
 * Configures one button in the information panel's side menu from a menu row. Action rows get a
 * click listener, and an action labelled "Delete" calls StartDeleteTimer instead of its own
 * action. Sub-menu rows attach a left-aligned popup that fills itself when it opens. Clear removes
 * the popup trigger and click listeners, so it must run before the button is reused with another
 * row.
 */
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel
{
    public class InfoPanelSideMenuButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private EventTrigger _eventTrigger;
        [SerializeField] private Image _icon;
        [SerializeField] private TMPro.TMP_Text _label;

        /// <summary>
        /// The value is read when Init runs, so it must be assigned before Init for a "Delete" row
        /// to use it.
        /// </summary>
        public System.Action StartDeleteTimer;
        
        private PopupPanel _subscribedPopup;

        public InfoPanelSideMenuButton InitBase()
        {
            // Applies the current theme and returns this, so creation and Init can be chained.
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }
        
        public void Init(IMenuRow option)
        {
            _icon.sprite = option.Icon;
            _label.text = option.Label;
            switch (option.RowType)
            {
                case MenuRowType.Action:
                    var action = option as LabeledAction;
                    var deleteCallAction = action.Label == "Delete" ? StartDeleteTimer : action.CallAction;
                    // Action rows use the button click, so the popup trigger is switched off.
                    _eventTrigger.enabled = false;
                    _button.onClick.AddListener(() => deleteCallAction());
                    
                    break;
                case MenuRowType.SubMenu:
                    var subMenu = option as SubMenu;
                    var subPopup = subMenu.GetSubMenuPopupPanel();

                    subPopup.SmartPositionOnUpdate = true;
                    subPopup.PreferredAlignment = Alignment.Left;
                    _eventTrigger.enabled = true;
                    // The sub-menu popup is filled through OnShowSubMenu each time the trigger
                    // opens it, not once at setup.
                    subPopup.AddTrigger(_eventTrigger, () => subMenu.OnShowSubMenu(subPopup));
                    // Stored so Clear can remove this trigger from the popup.
                    _subscribedPopup = subPopup;
                    break;
                default:
                    // Row types other than Action and SubMenu are logged and leave the button
                    // without behaviour.
                    Debug.LogError("Not supported: " + option.RowType);
                    break;
            }
        }

        public void SetTheme(IUiStyle style)
        {
            _button.StyleSubElements(style);
            _button.SetSelectableColors(SelectableStyle.Icon);
        }

        public void Clear()
        {
            if (_subscribedPopup != null)
            {
                _subscribedPopup.RemoveTrigger(_eventTrigger);
                _subscribedPopup = null;
            }
            
            _button.onClick.RemoveAllListeners();
        }
    }
}
