/*
 * One rename dialog reused for data sources, layers, color options, profile sets, profiles and
 * scenarios. Each Init method calls InitText, which wires the buttons once, resets listeners
 * through Clear, loads the label and current name, focuses the input and runs the default check.
 * It then sets OnRename, the callback the Rename button calls with the input text before hiding.
 * The profile-set and profile modes add their own duplicate-name listener, which shows a warning
 * tooltip and controls the Rename button. Disabling the popup runs Clear, which drops the callback
 * and any mode-specific listeners.
 */
using System;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Util;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.ProductionProfiles;
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.utils;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class RenameContentPopup : PopupPanel
    {
        [SerializeField] private LabeledElement _labeledElement;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _renameButton;
        [SerializeField] private Image _warningTooltip;
        
        private string _originalName;
        /// <summary>
        /// Set by every Init method after InitText, because InitText's Clear resets it to null.
        /// </summary>
        private Action<string> OnRename;
        private bool _baseInited;


        public void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            PreferredAlignment = Alignment.Right;
            _warningTooltip.gameObject.SetActive(false);
            _cancelButton.onClick.AddListener(HideImmediate);
            _renameButton.onClick.AddListener(() =>
            {
                OnRename?.Invoke(_labeledElement.InputFieldTmp.text);
                HideImmediate();
            });
        }
        
        protected override void SetThemeInherited(IUiStyle style)
        {
            _labeledElement.SetTheme(style);
            _cancelButton.StyleSelectable(style, DropdownStyle.Secondary);
            _renameButton.StyleSelectable(style, DropdownStyle.Regular);
        }

        private void InitText(string nameLabel, string currentName)
        {
            InitBase();
            Clear();
            _originalName = currentName;
            _labeledElement.Label = nameLabel;
            _labeledElement.InputFieldTmp.text = currentName;
            
            _labeledElement.InputFieldTmp.Select();
            // Calling ValidateCanSave directly sets the button state for the loaded name without
            // relying on a change event.
            ValidateCanSave(currentName);
        }
        
        public void InitDataSource(IEditableDataSource dataSource)
        {
            InitText("Rename data source:", dataSource.Name);
            OnRename = newName =>
            {
                AppManagers.Singleton<DataManager>.Instance.RenameDataSource(dataSource, newName);
            };
        }
        
        public void InitLayer(IEditableSublayer layer)
        {
            InitText("Rename layer:", layer.Name);
            OnRename = newName =>
            {
                AppManagers.Singleton<DataManager>.Instance.RenameSubLayer(layer, newName);
            };
        }

        public void InitColoSubOptionRenamePopup(ColorSectionSubOption subOption)
        {
            InitText("Rename option:", subOption.ColorMap.Name);
            OnRename = newName =>
            {
                // Renames that differ only in case are ignored; for example, "Red" to "red" leaves
                // the map unchanged.
                if (string.Equals(subOption.ColorMap.Name, newName, StringComparison.OrdinalIgnoreCase)) return;
                subOption.ColorMap.Name = newName;
                subOption.UpdateSubOptionLabel(newName);
                AppManagers.Singleton<ColorDataModalServices>.Instance.EditColorMapping(subOption.ColorMap);
                HideImmediate();
            };
        }

        public void InitProfileSet(ProfileSet profileSet, Action<string> onRenamed)
        {
            InitText("Rename profile set:", profileSet.Name);
            // Runs after ValidateCanSave, which Clear registered first, so this check decides the
            // button state on each edit. The pre-filled name is not checked here until the text
            // changes.
            _labeledElement.InputFieldTmp.onValueChanged.AddListener(newName =>
            {
                var name = newName.TrimEnd();
                // Trailing spaces are dropped and case is ignored before comparing with every
                // profile set; for example, "Base " matches an existing "base".
                var nameExist = DataManagerFactory.GetPortfolioManager().ProfilesSets.Keys.Any(set =>
                    string.Equals(set.Name, name, StringComparison.OrdinalIgnoreCase)); 
                var nameIsNullOrEmpty = string.IsNullOrEmpty(newName);
                // One tooltip text is picked to cover both failure cases, and the tooltip is shown
                // only when one of them holds.
                var warningFal = nameIsNullOrEmpty ? "Profile set name cannot be empty" : "Profile set with the same name already exists";
                _warningTooltip.rectTransform.SetTooltip(TooltipState.PointToRectTransform(warningFal, _warningTooltip.rectTransform, Alignment.Top));
                _warningTooltip.gameObject.SetActive(nameExist || nameIsNullOrEmpty);
                _renameButton.interactable = !nameExist && !nameIsNullOrEmpty;
            });

            OnRename = newName =>
            {
                DataManagerFactory.GetPortfolioManager().RenameProfileSetAndUpload(profileSet, newName, (set, success, message) =>
                {
                    if (success)
                        onRenamed?.Invoke(set.Name);
                });
                HideImmediate();
            };
        }
        
        public void InitProfile(IProductionProfile prodProfile, ProfileSet profileSet, Action<string> onRenamed)
        {
            InitText("Rename profile:", prodProfile.Name);
            // Captured by both closures: the validation listener updates it and OnRename reads it,
            // so the latest check decides whether a rename is sent.
            var nameExist = false;
            _labeledElement.InputFieldTmp.onValueChanged.AddListener(newName =>
            {
                // The set is looked up again by ContentId on each edit, so the check runs against
                // the portfolio manager's current profiles.
                var profilesPerSet = DataManagerFactory.GetPortfolioManager().ProfilesSets.Keys.FirstOrDefault(set => set.ContentId == profileSet.ContentId);
                if (profilesPerSet == null)
                {
                    Debug.LogError("Profile set not found during renaming profile");
                    return;
                }

                var profiles = DataManagerFactory.GetPortfolioManager().ProfilesSets[profilesPerSet];
                if (profiles.HasContent())
                {
                    // Only profiles belonging to the same set count, compared trimmed and
                    // case-insensitively.
                    nameExist = profiles.Any(item => string.Equals(item.Name, newName.TrimEnd(), StringComparison.OrdinalIgnoreCase)
                                                     && item.ProfileSet == profileSet.ContentId);
                    var isNullOrEmpty = string.IsNullOrEmpty(newName);
                    var warningTxt = isNullOrEmpty ? "Profile name cannot be empty." : "Profile with the same name already exists in " + profileSet?.Name;
                    _warningTooltip.rectTransform.SetTooltip(TooltipState.PointToRectTransform(warningTxt, _warningTooltip.rectTransform, Alignment.Top));
                    _warningTooltip.gameObject.SetActive(nameExist || isNullOrEmpty);
                    _renameButton.interactable = !nameExist && !isNullOrEmpty;
                }
                else
                    Debug.LogError("No profiles found in the profile set");
            });

            OnRename = newName =>
            {
                if (nameExist)
                    return;
                DataManagerFactory.GetPortfolioManager().RenameProductionProfileAndUpload(prodProfile, newName,
                    (profile, success, message) =>
                    {
                        if (success)
                            onRenamed?.Invoke(profile.Name);
                    });
                HideImmediate();
            };
        }

        public void InitScenario(Scenario scenario, Action<string> onRenamed)
        {
            InitText("Rename scenario:", scenario.Name);
            OnRename = newName =>
            {
                // onRenamed gets the typed name, while the profile modes report the name from the
                // returned object.
                DataManagerFactory.GetPortfolioManager().RenameScenario(scenario, newName, success =>
                {
                    if (success)
                        onRenamed?.Invoke(newName);
                });
                HideImmediate();
            };
        }
        
        private void ValidateCanSave(string text)
        {
            // Example: with original "Layer 1", unchanged text leaves Rename disabled, as does
            // empty text; any other text enables it.
            _renameButton.interactable = text != _originalName && !StringExtensions.IsNullOrEmpty(text);
        }

        private void Clear()
        {
            _warningTooltip.gameObject.SetActive(false);
            // Removing all listeners drops the duplicate-name checks added by earlier profile
            // modes, and then the default check is put back.
            _labeledElement.InputFieldTmp.onValueChanged.RemoveAllListeners();
            _labeledElement.InputFieldTmp.onValueChanged.AddListener(ValidateCanSave);
            OnRename = null;
        }

        [UsedImplicitly] private void OnDisable()
        {
            Clear();
        }
    }
}
