/*
 * Shows one portfolio scenario as a row with its name, description, audit line and permissions,
 * plus a load button and an options menu. BaseInit must run first: it finds the popups container,
 * routes the load click to OnClick, registers the options trigger and applies the theme. Init
 * binds a scenario and follows its OnEdited event, so edits repaint the row, and a scenario being
 * deleted hides the row. The options menu offers share, rename and delete to admins, and only a
 * note to everyone else. Delete asks for confirmation through the shared warning, then asks the
 * portfolio manager and reports a failure as a notification.
 */
using System;
using Dorvorio.Core.Portfolio;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    using Managers = Dorvorio.Core.Managers;

    public class ScenarioPreviewUi : MonoBehaviour
    {
        // Main fields
        private RectTransform _rectTr;
        [SerializeField] private Button _loadScenarioButton;
        [SerializeField] private Button _shareOptionsButton;
        [SerializeField] private EventTrigger _shareOptionsTrigger;
        [SerializeField] private Image _shareIndicator;
        [SerializeField] private Button _optionsButton;
        [SerializeField] private EventTrigger _optionsTrigger;
        [Space, SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _descriptionText;
        [SerializeField] private TMP_Text _auditText;
        [Space, SerializeField] private PermissionVisualizer _permissionVisualizer;

        [Header("Sprites"), SerializeField]
        private Sprite _editSprite;

        [SerializeField] private Sprite _shareSprite;
        [SerializeField] private Sprite _deleteSprite;
        public Action OnClick;
        private PopupsContainer _popups;

        // Info
        private Scenario _scenario;
        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        public ScenarioPreviewUi BaseInit()
        {
            _popups = Managers.AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer;
            _loadScenarioButton.onClick.AddListener(() => { OnClick?.Invoke(); });
            _popups.GetPopup<OptionsPopup>().AddTrigger(_optionsTrigger, OptionsClicked);
            SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void Init(Scenario scenario)
        {
            // Moves the edit subscription to the new scenario, so only the shown scenario repaints
            // this row. Passing null clears the binding but leaves the old texts on screen.
            if (_scenario != null) _scenario.OnEdited -= RefreshUi;
            if (scenario != null) scenario.OnEdited += RefreshUi;
            _scenario = scenario;
            RefreshUi();
        }

        private void RefreshUi()
        {
            if (_scenario == null) return;
            _nameText.text = _scenario.Name;
            _descriptionText.text = _scenario.Description;
            _auditText.text = _scenario.AuditInfo.ToString();
            _permissionVisualizer.Init(_scenario, true);
            // A scenario being deleted hides its row on the next refresh.
            if (_scenario.IsDeleting) gameObject.SetActive(false);

            // The description is rebuilt before the whole row, so the row's size takes in the new
            // text height.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_descriptionText.rectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        public void SetTheme(IUiStyle style)
        {
            // The delete icon comes from the theme and replaces the serialized sprite.
            _deleteSprite = style.UiIcons.Delete;
            _loadScenarioButton.StyleButton(style, SelectableStyle.Dark);
            ComponentStyling.StyleText(new[] { _nameText, _descriptionText, _auditText }, TextType.Regular);
            _auditText.SetAlpha(0.8f);
            _auditText.fontStyle = FontStyles.Italic;
            _optionsButton.StyleSelectable(style);
            _shareIndicator.color = style.IconColor;
            _shareOptionsButton.StyleSelectable(style);
        }

        private void SetSharePopup(PopupPanel popup)
        {
            if (_scenario == null) return;
            SharePopup sharePopup = popup as SharePopup;
            sharePopup.Clear();
            sharePopup.InitPermissions(_scenario.PermissionLoader, _scenario.Name, _scenario.ContentId,
                _scenario.PermissionLoader.Permissions?.ShareLevel ?? 0);
        }

        private void OptionsClicked()
        {
            IMenuRow[] rows = null;
            // Missing permissions count as not admin, so the menu shows only the note.
            if (_scenario.PermissionLoader.Permissions?.IsAdmin ?? false)
            {
                rows = new IMenuRow[]
                {
                    new SubMenu("Share", _shareSprite, _popups.GetPopup<SharePopup>, SetSharePopup),
                    new SubMenu("Rename", _editSprite, _popups.GetPopup<RenameContentPopup>, popup =>
                    {
                        (popup as RenameContentPopup).InitScenario(_scenario, _ => Init(_scenario));
                    }),
                    new LabeledAction("Delete scenario", _deleteSprite, () =>
                    {
                        // Captures the scenario now, so the confirmed delete targets the scenario
                        // shown when the item was chosen, even if Init rebinds the row meanwhile.
                        Scenario deleteScenario = _scenario;
                        Managers.AppManagers.UiManager.Instance.Canvases.MainCanvas.DeleteWarning
                            .SetWarning(RectTr,
                                () => Managers.DataManagerFactory.GetPortfolioManager().DeleteScenario(deleteScenario,
                                    success =>
                                    {
                                        Debug.Log($"Scenario delete success: {success}");
                                        if (!success)
                                        {
                                            // The failure message uses the captured scenario's
                                            // name.
                                            Managers.AppManagers.UiManager.Instance.Canvases.MainCanvas
                                                .PopupNotification.SetMessage(
                                                    $"Failed deleting scenario:\n{deleteScenario.Name}");
                                        }
                                    }), "Delete");
                    }),
                };
            }
            else
                rows = new IMenuRow[]
                {
                    new MenuRowText("Only admin can edit", MenuRowTextType.Note),
                };


            _popups.GetPopup<OptionsPopup>().Init(rows, Core.Util.Alignment.Right);
        }
    }
}
