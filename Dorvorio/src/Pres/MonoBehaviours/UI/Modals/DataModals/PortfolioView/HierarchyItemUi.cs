/*
 * Renders one row of the portfolio hierarchy: a pooled table row whose HierarchyItem carries
 * AssetData, a ProfileSetState or a ProfileState. InitBase wires the one-time listeners. Init then
 * unsubscribes from the previous item and its content, clears all three content slots and fills
 * the one that matches the new content. Loading, data and error flags are cached and combined by
 * RefreshIndicators into the toggle, expand button, fader and indicator icons. Profile rows carry
 * a risking field bound to the profile, and asset rows with a known Pg carry a button that applies
 * it; hover and focus decide which show and how much room the label keeps.
 */
using System;
using DG.Tweening;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.ProductionProfiles;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class HierarchyItemUi : TableViewRow<HierarchyItem>, IPointerEnterHandler, IPointerExitHandler
    {
        public HierarchyItem Item { get; private set; }

        private RectTransform _rectTr;

        public RectTransform RectTr
        {
            // Looked up once and cached on first access.
            get { return _rectTr ?? (_rectTr = GetComponent<RectTransform>()); }
        }


        [SerializeField] private UIManagerProgressBarLoop _loadingBar;

        [SerializeField] private RectTransform _content;
        [SerializeField] private Button _expandButton;
        [SerializeField] private RectTransform _expandArrow;

        [SerializeField] private Toggle _activeToggle;


        [SerializeField] private Image _dataErrorIndicator;
        [SerializeField] private Image _noDataIndicator;

        [SerializeField] private FadeableElement _fader;

        [Space]
        [SerializeField] private RectTransform _graphicsContent;
        [SerializeField] private MapObjectIconUi _mapObjectIcon;
        [SerializeField] private Image _sourceIcon;
        [SerializeField] private TMP_Text _label;

        [Header("Risking")]
        [SerializeField] private Button _applyProspectPgButton;
        [SerializeField] private TMP_Text _prospectPgButtonText;

        [SerializeField] private FadeableElement _riskingFader;
        [SerializeField] private TMP_InputField _riskingInput;
        [SerializeField] private SelectableWatcher _inputSelectableWatcher;
        [SerializeField] private TMP_Text _riskingPercentageLabel;

        [Header("Data columns")]
        [SerializeField] private TMP_Text _rcLabel;

        [Header("Icons")]
        [SerializeField] private Sprite _jallatorIcon;

        [Header("Stylables")]
        [SerializeField] private Image[] _bg;

        /// <summary>
        /// Row height, also used as the height of the Pg button.
        /// </summary>
        public const float ItemHeight = 16f;
        /// <summary>
        /// Left inset per hierarchy level: an item at indentation 2 has its content offset by 24.
        /// </summary>
        public const float IndentationWidth = 12f;
        private bool _baseInited;

        /// <summary>
        /// What this row is currently subscribed to, kept so the next Init or OnPooled can remove
        /// those handlers before the row shows other data.
        /// </summary>
        private HierarchyItem _subscribedHierarchyItem;
        private AssetData _subscribedAssetData;
        private ProfileSetState _subscribedProfileSet;
        private ProfileState _subscribedProfile;
        /// <summary>
        /// Cached states that CanInteract and RefreshIndicators combine.
        /// </summary>
        private bool _isLoading;
        private bool _hasData;
        private bool _hasError;
        private bool _hideToggle;
        private bool _isHovered;

        public override void InitBase()
        {
            // InitBase may be called more than once; the flag keeps the listeners below from being
            // added twice.
            if (_baseInited)
            {
                return;
            }

            _baseInited = true;

            _activeToggle.onValueChanged.AddListener(SetIsActive);

            // Inactive or non-interactable rows are drawn at half alpha, while raycasts stay on so
            // a faded row still receives pointer input.
            _fader.HiddenAlpha = 0.5f;
            _fader.RaycastSettings = FadeableElement.RaycastSetting.AlwaysOn;

            _noDataIndicator.rectTransform.SetTooltip(
                TooltipState.PointToRectTransform("No data available", _noDataIndicator.rectTransform, Alignment.Top));
            _dataErrorIndicator.rectTransform.SetTooltip(TooltipState.PointToRectTransform(
                "Failed loading data. \nPlease contact support", _dataErrorIndicator.rectTransform, Alignment.Top));

            _expandButton.onClick.AddListener(ToggleIsExpanded);

            SetIsLoading(false);


            // Starts at 100, the same value an empty entry stands for.
            _riskingInput.text = "100";
            _riskingInput.onValueChanged.AddListener(ApplyRiskPercentageInput);
            // Finishing an edit, or the field losing selection, writes the profile's stored value
            // back into the text. SyncRiskPercentageToInput skips while the field is selected, so
            // the OnFalse handler is what lands the value once focus is gone.
            _riskingInput.onEndEdit.AddListener(_ => SyncRiskPercentageToInput());
            // Hidden instantly, so a fresh row does not animate.
            SetRiskingInputVisible(false, tween: false);
            _inputSelectableWatcher.IsSelected.OnFalse += SyncRiskPercentageToInput;
            // Selecting or deselecting the field changes whether the input shows and how wide the
            // label margin is.
            _inputSelectableWatcher.IsSelected.OnValueChanged += RefreshRiskingInputVisibility;
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }


        public override void SetTheme(IUiStyle style)
        {
            _loadingBar.StyleProgressBarSubtile(style);
            _mapObjectIcon.SetTheme(style);
            _label.StyleText(TextType.Regular);
            _activeToggle.GetComponent<ToggleButtonSpriteSwap>().SetTheme(style);
            _noDataIndicator.StyleIcon(style);
            _dataErrorIndicator.StyleIcon(style);
            _expandButton.StyleButton(style, SelectableStyle.Icon);

            _applyProspectPgButton.StyleButton(style, SelectableStyle.Dark);
            _riskingInput.StyleInputField(style);
            _riskingPercentageLabel.StyleText(TextType.Regular);
            _riskingPercentageLabel.SetAlpha(0.8f);

            foreach (Image bg in _bg)
            {
                bg.color = style.UiMedium;
            }
        }

        public override void Init(HierarchyItem data)
        {
            // Rows are reused, so handlers on the previous item are removed before the new item's
            // handlers are added.
            if (_subscribedHierarchyItem != null)
            {
                _subscribedHierarchyItem.IsActive.OnValueChanged -= DirtyIsActiveIndicator;
                _subscribedHierarchyItem.IsActiveInHierarchy.OnValueChanged -= RefreshIsActiveInHierarchyIndication;
                _subscribedHierarchyItem.IsExpanded.OnChanged -= SetIsExpandedIndication;
            }

            if (data != null)
            {
                data.IsActive.OnValueChanged += DirtyIsActiveIndicator;
                data.IsActiveInHierarchy.OnValueChanged += RefreshIsActiveInHierarchyIndication;
                data.IsExpanded.OnChanged += SetIsExpandedIndication;
                _hideToggle = data.HideActiveToggle;
                // Listeners fire only on later changes, so the current active, expanded and data
                // states are pushed once here, with no arrow tween.
                SetIsActiveIndicator(data.IsActive);
                SetIsExpandedIndication(data.IsExpanded, tween: false);
                SetHasData(data.HasData);
                RefreshIndicators();

                // Content shifts right by Indentation × IndentationWidth.
                _content.SetOffsetMinX(data.Indentation * IndentationWidth);
            }

            _subscribedHierarchyItem = data;

            // Clearing all three content slots unsubscribes from the previous asset and profile
            // and blanks the label. The Pg button is hidden and stripped of listeners, so no
            // earlier asset's AssignPgToProfiles stays attached.
            InitMapObject(null);
            InitProfileSet(null);
            InitProfile(null);
            SetIsLoading(false);
            SetRiskingInputVisible(false, tween: false);
            _applyProspectPgButton.gameObject.SetActive(false);
            _applyProspectPgButton.onClick.RemoveAllListeners();

            if (data == null)
            {
                return;
            }

            // Only items with children can be expanded.
            _expandButton.gameObject.SetActive(data.Children.HasContent());

            bool isAsset = data.Content is AssetData;
            bool isProfileSet = data.Content is ProfileSetState;
            bool isProfile = data.Content is ProfileState;
            bool hasSquareEdges = true;
            // The right edge of the graphics sits at -26 on profile rows and at -8 on all other
            // rows.
            _graphicsContent.SetOffsetMaxX(-8 - (isProfile && hasSquareEdges ? 18 : 0));

            _mapObjectIcon.gameObject.SetActive(isAsset);
            _rcLabel.gameObject.SetActive(isProfile);

            // Only one of these checks can hold for a given content; any other content type leaves
            // all three slots cleared.
            if (isAsset)
            {
                InitMapObject(data.Content as AssetData);
            }
            else if (isProfileSet)
            {
                InitProfileSet(data.Content as ProfileSetState);
            }
            else if (isProfile)
            {
                InitProfile(data.Content as ProfileState);
            }

            // Reads the label text just set by the Init call above, so it has to come after it.
            Sprite sourceIcon = TryGetSourceIcon(_label.text);
            bool hasIconSpace = isAsset || sourceIcon != null;
            _sourceIcon.sprite = sourceIcon;
            // Asset rows show the map object icon instead, but still reserve the icon space.
            _sourceIcon.gameObject.SetActive(!isAsset && sourceIcon != null);

            // The label starts 34 units in when icon space is reserved, and 18 otherwise.
            _label.rectTransform.SetOffsetMinX(hasIconSpace ? 34 : 18);
            // Run again now that the content's loading and error state has been applied.
            RefreshIndicators();
            RefreshRiskingInputVisibility();
        }

        public void InitMapObject(AssetData assetData)
        {
            if (_subscribedAssetData != null)
            {
                // Switching assets, or clearing, removes this row from the previous asset's
                // watchables.
                _subscribedAssetData.IsLoading.OnChanged -= SetIsLoading;
                _subscribedAssetData.HasError.OnChanged -= SetHasError;
            }

            if (assetData != null)
            {
                assetData.IsLoading.OnChanged += SetIsLoading;
                assetData.HasError.OnChanged += SetHasError;

                _mapObjectIcon.InitMapObject(assetData.Asset);
                // Current flags are applied right away, since the handlers only react to later
                // changes.
                SetIsLoading(assetData.IsLoading);
                SetHasError(assetData.HasError);

                // The Pg button shows only when the prospect load produced a percentage, for
                // example with text "Pg: 36 %"; clicking it overwrites the risking of every
                // profile of this asset.
                _applyProspectPgButton.gameObject.SetActive(assetData.ProspectPgPercentage.HasValue);
                if (assetData.ProspectPgPercentage.HasValue)
                {
                    _prospectPgButtonText.text = $"Pg: {assetData.ProspectPgPercentage} %";
                    _applyProspectPgButton.onClick.AddListener(assetData.AssignPgToProfiles);
                }
            }

            _subscribedAssetData = assetData;
            _label.text = assetData?.Asset.Name ?? string.Empty;
            // The GameObject name follows the label, which is empty when no asset is given.
            name = _label.text;
        }


        private void InitProfileSet(ProfileSetState profileSet)
        {
            if (profileSet != null)
            {
                _label.text = profileSet.Set.Name;
            }

            _subscribedProfileSet = profileSet;
            _label.text = profileSet?.Set.Name ?? string.Empty;
            name = _label.text;
        }


        private void InitProfile(ProfileState profile)
        {
            if (_subscribedProfile != null)
            {
                _subscribedProfile.RiskingPercentage.OnValueChanged -= SyncRiskPercentageToInput;
            }

            if (profile != null)
            {
                profile.RiskingPercentage.OnValueChanged += SyncRiskPercentageToInput;
                // Empty text when the resource class has no description.
                _rcLabel.text = profile.Profile.ResourceClass.GetDescription() ?? "";
                // A profile's own error flag drives the same error indicator used for assets.
                SetHasError(profile.HasError);
            }

            _subscribedProfile = profile;
            _label.text = profile?.Profile.Name ?? string.Empty;
            name = _label.text;
            // Shows the new profile's stored value in the field; does nothing when profile is
            // null.
            SyncRiskPercentageToInput();
        }

        private void SetIsActive(bool isActive)
        {
            if (_subscribedHierarchyItem == null)
            {
                return;
            }

            // A row with a hidden toggle never changes the item's active state.
            if (_subscribedHierarchyItem.HideActiveToggle)
            {
                return;
            }

            _subscribedHierarchyItem.IsActive.Value = isActive;
        }

        private void ToggleIsExpanded()
        {
            _subscribedHierarchyItem?.IsExpanded.Toggle();
        }

        private void SyncRiskPercentageToInput()
        {
            if (_subscribedProfile == null)
            {
                return;
            }

            // Text is not overwritten while the user is typing in the field.
            if (_inputSelectableWatcher.IsSelected)
            {
                return;
            }

            // SetTextWithoutNotify keeps ApplyRiskPercentageInput from firing, so writing the
            // model value back does not feed it into the model again.
            _riskingInput.SetTextWithoutNotify($"{_subscribedProfile?.RiskingPercentage}");
            _riskingInput.ResetHorizontalScroll();
            RefreshRiskingInputVisibility();
        }

        private void ApplyRiskPercentageInput(string input)
        {
            // Empty input counts as 100. Parsed values are clamped, so "150" gives 100 and "-5"
            // gives 0. Text that float.TryParse cannot read, such as "abc", gives 0; parsing
            // follows the current culture's number format.
            float GetPercentage()
            {
                if (input.IsNullOrEmpty())
                {
                    return 100;
                }

                if (float.TryParse(input, out var percentage))
                {
                    return Mathf.Clamp(percentage, 0, 100);
                }

                return 0;
            }

            // Applied on every change of the text, so the profile's value follows the field while
            // it is typed.
            if (_subscribedProfile != null)
            {
                _subscribedProfile.RiskingPercentage.Value = GetPercentage();
            }
        }


        /// <summary>
        /// A row is interactable only when an item is bound, loading has finished, data is present
        /// and there is no error.
        /// </summary>
        private bool CanInteract => _subscribedHierarchyItem != null && !_isLoading && _hasData && !_hasError;

        private void SetIsLoading(bool isLoading)
        {
            _isLoading = isLoading;
            _loadingBar.gameObject.SetActive(isLoading);
            RefreshIndicators();
        }

        private void SetHasData(bool hasData)
        {
            _hasData = hasData;
            RefreshIndicators();
        }

        private void SetHasError(bool hasError)
        {
            _hasError = hasError;
            RefreshIndicators();
        }

        private void RefreshIndicators()
        {
            bool interactable = CanInteract;
            RefreshIsActiveInHierarchyIndication();

            // Only the toggle's first child is hidden, so the toggle object itself stays in the
            // layout. That child shows only when the item allows a toggle and the row is
            // interactable.
            _activeToggle.transform.GetChild(0).gameObject.SetActive(!_hideToggle && interactable);

            _expandButton.interactable = interactable;
            // While loading, neither icon shows; afterwards the error icon takes precedence over
            // the no-data icon, so at most one of them is visible.
            _dataErrorIndicator.gameObject.SetActive(!_isLoading && _hasError);
            _noDataIndicator.gameObject.SetActive(!_isLoading && !_hasData && !_hasError);
        }


        private void DirtyIsActiveIndicator()
        {
            // Active changes are applied a frame later through InputHandler, under an id built
            // from this row's instance ID; the value is read again when the call runs.
            InputHandler.Instance.CallNextFrameId($"{gameObject.GetInstanceID()}_SetIsActiveIndicator",
                RefreshIsActiveIndicator);
        }

        private void RefreshIsActiveIndicator()
        {
            SetIsActiveIndicator(_subscribedHierarchyItem?.IsActive);
        }

        private void SetIsActiveIndicator(bool isActive)
        {
            // Updates the toggle without raising onValueChanged, so SetIsActive is not called
            // back.
            _activeToggle.SetIsOnWithoutNotify(isActive);
            _activeToggle.GetComponent<ToggleButtonSpriteSwap>().RefreshSprites();

            _activeToggle.enabled = false;
            _activeToggle.enabled = true;


        }

        private void RefreshIsActiveInHierarchyIndication()
        {
            // Faded when the row is not interactable or the item is inactive in the hierarchy.
            // With no item bound, CanInteract is false first, so IsActiveInHierarchy is not read.
            _fader.SetVisible(CanInteract && _subscribedHierarchyItem.IsActiveInHierarchy);
        }

        private void SetIsExpandedIndication(bool isExpanded)
        {
            // Handler for IsExpanded changes: these animate, while Init sets the arrow without a
            // tween.
            SetIsExpandedIndication(isExpanded, true);
        }

        private void SetIsExpandedIndication(bool isExpanded, bool tween)
        {
            _expandArrow.RotateArrowIcon(isExpanded, 90, tween: tween);
        }


        /// <summary>
        /// Hover changes which risking controls show.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHovered = true;
            RefreshRiskingInputVisibility();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHovered = false;
            RefreshRiskingInputVisibility();
        }

        private void RefreshRiskingInputVisibility()
        {
            bool riskingInputVisible;
            bool pgButtonExpanded;

            // Profile rows show the field while it is selected, while the value is below 100, or
            // while hovered; at 100 it stays hidden until hover.
            bool GetProfileInputVisible()
            {
                if (_subscribedProfile == null)
                {
                    return false;
                }

                if (_inputSelectableWatcher.IsSelected)
                {
                    return true;
                }

                if (_subscribedProfile.RiskingPercentage.Value < 100)
                {
                    return true;
                }

                return _isHovered;
            }


            // The Pg button widens only while the pointer is over an asset row that has a Pg.
            bool GetPgButtonExpanded()
            {
                if (_subscribedAssetData == null)
                {
                    return false;
                }

                if (!_subscribedAssetData.ProspectPgPercentage.HasValue)
                {
                    return false;
                }
                return _isHovered;

            }

            // The right margin reserves room for the largest control shown, in this order: 60 for
            // the widened Pg button, 36 for the risking field, 20 for the narrow Pg button,
            // otherwise 0.
            float GetLabelMarginRight()
            {
                if (pgButtonExpanded)
                {
                    return 60;
                }

                if (riskingInputVisible)
                {
                    return 36;
                }

                if (_applyProspectPgButton.gameObject.activeSelf)
                {
                    return 20;
                }

                return 0;
            }


            // Both flags are set before GetLabelMarginRight reads them.
            riskingInputVisible = GetProfileInputVisible();
            pgButtonExpanded = GetPgButtonExpanded();

            SetPgButtonExpanded(pgButtonExpanded);
            SetRiskingInputVisible(riskingInputVisible);
            _label.margin = new Vector4(0, 2, GetLabelMarginRight(), 2);
        }

        private void SetPgButtonExpanded(bool wide, bool tween = true)
        {
            float tweenDuration = tween ? 0.2f : 0;
            // The button grows to 55 or shrinks to 20 wide at row height, over 0.2 s or instantly.
            _applyProspectPgButton.RectTr().DOSizeDelta(new Vector2(wide ? 55 : 20, ItemHeight), tweenDuration, false);
            // Only RefreshRiskingInputVisibility calls this, and it passes wide true only when an
            // asset with a Pg is bound, so the wide text has a value.
            _prospectPgButtonText.text = wide ? $"Pg: {_subscribedAssetData.ProspectPgPercentage} %" : "Pg";
        }

        private void SetRiskingInputVisible(bool visible, bool tween = true)
        {
            // A tweened fade for pointer and focus changes, an immediate switch for resets.
            if (tween)
            {
                _riskingFader.SetVisible(visible);
            }
            else
            {
                _riskingFader.SetActiveImmediate(visible);
            }
        }

        private Sprite TryGetSourceIcon(string dataName)
        {
            // A case-insensitive substring match on the label picks the source icon; any other
            // label gets no icon.
            if (dataName.ToLower().Contains("jallator"))
            {
                return _jallatorIcon;
            }

            return null;
        }

        public void OnPooled()
        {
            // The flags are cleared before Init(null), which unsubscribes from every watched
            // object and resets the row.
            _hasData = false;
            _hasError = false;
            this.Init(null);
        }
    }
}
