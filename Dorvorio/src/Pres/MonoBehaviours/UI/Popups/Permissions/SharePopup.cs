/*
 * Popup for sharing an object: it hosts a SharePermissionsInterface, a header and an info bubble
 * whose text names the current object. The bubble shows while either the info button or the bubble
 * itself is hovered, tracked by two watchable flags that both feed RefreshInfoVisible. Every
 * visibility change clears the popup, and becoming visible also calls SessionManager's GetUsers.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions
{
    public class SharePopup : PopupPanel
    {
        [SerializeField] TMP_Text _header;
        [SerializeField] Button _infoButton;
        [SerializeField] TMP_Text _infoText;
        [SerializeField] FadeableElement _infoFader;
        [Space] [SerializeField] SharePermissionsInterface _shareInterface;

        /// <summary>
        /// Two flags let the pointer move from the button onto the bubble without hiding it, since
        /// visibility is their OR.
        /// </summary>
        readonly BoolWatchable _infoButtonHovered = new BoolWatchable();
        readonly BoolWatchable _infoContentHovered = new BoolWatchable();

        string _infoTextTemplate;

        void RefreshInfoVisible()
        {
            _infoFader.SetVisible(_infoButtonHovered || _infoContentHovered);
        }

        public override void Init()
        {
            BaseInit();
            _shareInterface.Init();
            // The original text is kept as a template, so each update replaces #OBJECTNAME from a
            // fresh copy; replacing in the live text would lose the placeholder after the first
            // name.
            _infoTextTemplate = _infoText.text;
            _shareInterface.OnObjectUpdated += UpdateInfoText;
            
            _infoButton
                .EnsureComponent<HoverActionController>()
                .Init(() => _infoButtonHovered.Value = true, 0, () => _infoButtonHovered.Value = false);

            _infoFader
                .EnsureComponent<EventTrigger>()
                .SetHoverEvents(v => _infoContentHovered.Set(v), 0);    

            _infoFader.HideImmediate();
            _infoButtonHovered.OnValueChanged += RefreshInfoVisible;
            _infoContentHovered.OnValueChanged += RefreshInfoVisible;
            PreferredAlignment = Alignment.Right;
            // Clear runs on both show and hide, resetting the hover flags and the share interface
            // each time.
            WIsVisible.OnValueChanged += Clear;
            WIsVisible.OnTrue += SessionManager.Instance.GetUsers;
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _header.StyleText(TextType.Header3);
            _shareInterface.SetTheme(style);
            _infoButton.SetSelectableColors(SelectableStyle.Icon);
            _infoFader.GetComponent<Image>().color = style.UiMedium;
            _infoText.StyleText();
        }


        public void InitPermissions(PermissionLoader permissionLoader, string objectName, Guid contentId,
            Core.PermissionHandling.ShareLevel shareLevel)
        {
            // An empty child array is passed when there are no child objects, and editing is
            // allowed only at the Admin share level.
            _shareInterface.SetPermissions(permissionLoader, objectName, contentId, new Guid[] {},
                shareLevel == Core.PermissionHandling.ShareLevel.Admin);
        }

        public void InitPermissions(PermissionLoader permissionLoader, string objectName, Guid contentId,
            Guid[] childObjects, Core.PermissionHandling.ShareLevel shareLevel)
        {
            _shareInterface.SetPermissions(permissionLoader, objectName, contentId, childObjects,
                shareLevel == Core.PermissionHandling.ShareLevel.Admin);
        }

        protected override bool CanHidePanelOverride() => true;

        void UpdateInfoText(string objectName)
        {
            var text = _infoTextTemplate;
            text = text.Replace("#OBJECTNAME", objectName);
            _infoText.text = text;
        }


        /// <summary>
        /// Hides the bubble at once rather than fading it, then resets both hover flags.
        /// </summary>
        public void Clear()
        {
            _infoFader.HideImmediate();
            _infoButtonHovered.Value = false;
            _infoContentHovered.Value = false;
            _shareInterface.Clear();
        }


        /// <summary>
        /// Admin maps to "Share"; every other level maps to "View permissions".
        /// </summary>
        public static string GetShareOptionName(Core.PermissionHandling.ShareLevel shareLevel) => shareLevel switch
        {
            Core.PermissionHandling.ShareLevel.Admin => "Share",
            _ => "View permissions"
        };
    }
}
