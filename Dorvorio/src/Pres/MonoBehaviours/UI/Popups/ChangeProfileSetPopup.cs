/*
 * Lets the user move one production profile into another profile set, with a name clash check and
 * a confirm step. Init wires the profile layout, the buttons and the loading bar once.
 * InitProfileSet resets the move handler, asks the portfolio manager for the available sets,
 * stores the profile and adds a handler that uploads the move and logs the result. RefreshLayout
 * fills the list with those sets when the request reports success. Choosing a set shows a warning
 * and disables moving if a profile with the same name already exists there. Confirming invokes the
 * handler, resets the selection and hides the popup.
 */
using System;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.ProductionProfiles;
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class ChangeProfileSetPopup : PopupPanel
    {
        [Space] [SerializeField] private TMP_Text _moveProfileSetHeader;
        [SerializeField] private TMP_Text _WarningText;
        [SerializeField] private TMP_Text _selectedProfileSetText;
        [SerializeField] private Image _warningIcon;
        [SerializeField] private Button _deselectProfileSetButton;
        [SerializeField] private Button _moveButton;
        [SerializeField] private AttachmentProductionLayout _profileLayout;
        /// <summary>
        /// Shown or hidden by RefreshLoadingBar while the profile layout reports that it is loading
        /// permissions.
        /// </summary>
        [SerializeField] public UIManagerProgressBarLoop ProfileSetLoadingBar;
        [SerializeField] private ScrollRect scrollRect;

        [Space] [SerializeField] private FadeableElement _confirmOverlayFader;
        [SerializeField] private TMP_Text _confirmMoveSummaryText;
        [SerializeField] private Button _confirmMoveButton;

        /// <summary>
        /// Set to null and added again by every InitProfileSet call, so only one handler is
        /// subscribed at a time.
        /// </summary>
        public Action<ProfileSet> OnMoveProfileSet;

        private ProfileSet _selectedProfileSet;
        /// <summary>
        /// Set with an "as" cast, so it is null when the given IProductionProfile is not a
        /// ProductionProfile.
        /// </summary>
        private ProductionProfile _profileToMove;

        private int _objectCount;

        private bool _baseInited;

        public override void Init()
        {
            if (_baseInited)
            {
                return;
            }

            _baseInited = true;

            // The warning is hidden until a selection finds a name clash.
            _profileLayout.InitBase(null, ProdLayoutType.MoveProfileSet);
            _WarningText.gameObject.SetActive(false);
            _warningIcon.gameObject.SetActive(false);
            _profileLayout.OnProfileSelectedChanged += OnSetSelectedProfileSet;
            _profileLayout.OnLoadingPermissions += RefreshLoadingBar;
            _deselectProfileSetButton.onClick.AddListener(ClearSelection);
            _confirmMoveButton.onClick.AddListener(ConfirmMoveProfileSet);

            _moveButton.onClick.AddListener(_confirmOverlayFader.Show);

            // Only the confirm overlay is reset on a visibility change; the selected set is kept.
            WIsVisible.OnValueChanged += () => { _confirmOverlayFader.HideImmediate(); };
        }


        protected override void SetThemeInherited(IUiStyle style)
        {
            ComponentStyling.StyleTextKeepSize(_moveProfileSetHeader, _selectedProfileSetText, _confirmMoveSummaryText);

            _deselectProfileSetButton.SetSelectableColors(SelectableStyle.Icon);

            _confirmMoveButton.StyleSelectable(style, DropdownStyle.Regular);

            _profileLayout.SetTheme(style);

            _moveButton.StyleSelectable(style, DropdownStyle.Regular);

            _confirmOverlayFader.GetComponent<Image>().color = style.UiDark;

            scrollRect.StyleScrollRect(style);
        }

        public void InitProfileSet(IProductionProfile productionProfile)
        {
            // Removes the handler from the last use before a new one is added below.
            OnMoveProfileSet = null;

            // RefreshLayout receives the sets and a success flag when the portfolio manager
            // returns them.
            DataManagerFactory.GetPortfolioManager().GetAvailableProfileSets(RefreshLayout);

            _profileToMove = productionProfile as ProductionProfile;

            // The lambda reads the _profileToMove field when it runs, so it moves whichever
            // profile was stored last, not the one stored at subscription.
            OnMoveProfileSet += profileSet =>
            {
                DataManagerFactory.GetPortfolioManager().MoveProfileToNewSetAndUpload(_profileToMove, profileSet,
                    (profile, success) =>
                    {
                        if (success)
                        {
                            Debug.Log($"Profile {profile.Name} moved to ProfileSet: {profileSet.Name}");
                            return;
                        }

                        Debug.LogError($"Failed to move profile {profile.Name} to ProfileSet: {profileSet.Name}");
                    });
            };
        }

        private void RefreshLayout(ProfileSet[] arg1, bool arg2)
        {
            // On failure the layout keeps whatever it showed before.
            if (!arg2)
            {
                return;
            }

            Clear();
            _selectedProfileSet = null;
            // Filled with sets only and an empty profile array, so the user chooses among sets and
            // not among profiles.
            _profileLayout.InitProductionLayout(new ProductionProfile[0], arg1, null,
                ProdLayoutType.MoveProfileSet);
        }

        private void RefreshLoadingBar(bool isLoading)
        {
            ProfileSetLoadingBar.gameObject.SetActive(isLoading);
        }

        private void OnSetSelectedProfileSet(ProfileSet profileSet)
        {
            var hasSelectedProfile = profileSet != null;
            _selectedProfileSet = profileSet;

            _selectedProfileSetText.text =
                hasSelectedProfile ? profileSet.Name : "-- select ProfileSet --";

            // Checked for every selection change, including deselection, when profileSet is null.
            var warning = DataManagerFactory.GetPortfolioManager().ProfileExistInProfileSet(_profileToMove, profileSet);
            if (warning)
            {
                _WarningText.text =
                    $"Profile with the same name already exists in {profileSet?.Name}.\n Try renaming the profile first.";
            }

            _WarningText.gameObject.SetActive(warning);
            _warningIcon.gameObject.SetActive(warning);
            // A clash leaves the move button visible but not clickable, so the confirm overlay
            // cannot be opened.
            _moveButton.interactable = !warning;

            _deselectProfileSetButton.gameObject.SetActive(hasSelectedProfile);
            _moveButton.gameObject.SetActive(hasSelectedProfile);

            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            
            
            // Both flags are already computed, so the non-short-circuit "|" gives the same result
            // as "||". The confirm text is written only for a valid selection with no clash.
            if (!hasSelectedProfile | warning)
            {
                return;
            }
            // For example "Move Wheat to ProfileSet:" followed by the set name and "?" on the next
            // line.
            _confirmMoveSummaryText.text = $"Move {_profileToMove.Name} to ProfileSet:\n" + profileSet.Name + "?";
        }

        private void ConfirmMoveProfileSet()
        {
            // Clear does not null OnMoveProfileSet, so the handler stays subscribed until the next
            // InitProfileSet call replaces it.
            OnMoveProfileSet?.Invoke(_selectedProfileSet);
            Clear();

            SetVisibleForced(false);
        }

        /// <summary>
        /// Like Clear, this disables the move button, and it also hides it until a new selection.
        /// </summary>
        private void ClearSelection()
        {
            _selectedProfileSet = null;
            _moveButton.interactable = false;
            _moveButton.gameObject.SetActive(false);
            _WarningText.gameObject.SetActive(false);
            _selectedProfileSetText.text = "-- select ProfileSet --";
            _warningIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike ClearSelection this leaves the move button visible but not clickable, and it
        /// leaves the move handler in place.
        /// </summary>
        private void Clear()
        {
            _selectedProfileSet = null;
            _WarningText.gameObject.SetActive(false);
            _moveButton.interactable = false;
            _selectedProfileSetText.text = "-- select ProfileSet --";
            _warningIcon.gameObject.SetActive(false);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            Clear();
        }
    }
}
