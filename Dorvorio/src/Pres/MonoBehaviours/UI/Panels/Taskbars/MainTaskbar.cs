/*
 * The main top bar of the UI. It wires the menu bar, search, theme toggle, canvas-scale toggles,
 * profile button and the two presentation buttons, and it hosts three child taskbars whose active
 * heights it adds into a watchable total height. Init must run first: it subscribes to the toggles
 * and watchables, measures the base height and asks for user info through a callback. SetTheme
 * recolors every part and reapplies the saved canvas scale. It also stores _style, which
 * HighlightActiveToggle reads, so toggle callbacks depend on SetTheme having run.
 */
using System;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Selection;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using Unity.MouseCursorControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{

    public class MainTaskbar : TaskbarBase, IPointerEnterHandler, IPointerExitHandler
    {
        public Image MainTaskbarBg;
        public Image MainTaskbarBorder;
        public Image TaskbarsBg;
        public SoftShadow BgShadow;

        [Space]
        public FadeableElement Fader;

        [Header("Logo:")]
        public Image DorvorioLogo;

        [Header("MenuBar:")]
        public MenuBar MenuBar;

        [Header("Search:")]
        public TopBarSearch Search;

        [Header("Canvas scale:")]
        public Toggle Small;
        public Toggle Medium;
        public Toggle Large;
        public Image CanvasScaleToggleBg;

        [Header("User:")]
        public Button ProfileButton;
        public Image ProfileButtonIcon;
        public Image ProfileImageTarget;
        public Image CompanyImage;

        [Header("Presentation")]
        [SerializeField] private RectTransform _presentationButtonsContainer;
        [SerializeField] private Button _presentationTaskbarButton = null;
        [SerializeField] private Button _presentationModeButton = null;

        [Header("Theme")]
        [SerializeField] private ThemeTogglePrefab _switchThemePrefab = null;

        [Header("Right layout:")]
        public RectTransform RightLayout;

        [Header("Other taskbars")]
        public MapObjectTaskbar.ViewTaskbars ViewTaskbars;
        public PresentationTaskbar PresentationTaskbar;
        public SelectionTaskbar SelectionTaskbar;


        [Header("Sprites")]
        [SerializeField] private Sprite _lockedSprite;
        [SerializeField] private Sprite _unlockedSprite;
        [SerializeField] private Sprite _roundedBottomShape;
        

        private DorvorioUserInfo _dorvorioUserInfo;
        private bool _hasUserImage;
        private IUiStyle _style;
        /// <summary>
        /// A new array is built on each access, so it always reflects the current field references.
        /// RefreshTotalTaskbarHeight and the subscription loop in Init both use it.
        /// </summary>
        private TaskbarBase[] AllTaskbars => new TaskbarBase[] { ViewTaskbars, PresentationTaskbar, SelectionTaskbar };


        /// <summary>
        /// 25 applies only until Init replaces it with the measured height of MainTaskbarBg.
        /// </summary>
        private float _baseHeight = 25f;
        public override float BaseHeight => _baseHeight;
        public readonly FloatWatchable TotalTaskbarHeight = new FloatWatchable();
        public readonly BoolWatchable IsHovered = new BoolWatchable();

        /// <summary>
        /// These values are saved as the CanvasScale preference and later compared with ==. A
        /// stored value that matches none of them selects no toggle.
        /// </summary>
        float smallScale = 0.1f;
        float mediumScale = 0.5f;
        float largeScale = 0.7f;
        /// <summary>
        /// The offsets give the canvas factors: small 0.1 + 0.34*4 = 1.46, medium 0.5 + 0.68 =
        /// 1.18, large 0.7 + 0.34 = 1.04.
        /// </summary>
        float scaleRatio = 0.34f;
        /// <summary>
        /// Example: base 25 with child heights 0, 30 and 0 gives 55.
        /// </summary>
        void RefreshTotalTaskbarHeight() => TotalTaskbarHeight.Value = BaseHeight + AllTaskbars.Select(t => t.ActiveHeight.Value).Sum();

        public void Init()
        {
            ProfileButton.onClick.AddListener(OpenWebAdminPanel);
            // The user info arrives through the callback, so SetUserInfo may run after Init
            // returns.
            SessionManager.Instance.GetUserInfo(SetUserInfo);
            MenuBar.Init();
            Search.Init();
            Small.onValueChanged.AddListener(SetSmallScale);
            Medium.onValueChanged.AddListener(SetMediumScale);
            Large.onValueChanged.AddListener(SetLargeScale);
            _switchThemePrefab.Init();

            ViewTaskbars.Init();
            PresentationTaskbar.Init();
            SelectionTaskbar.InitBase();

            // This must come before RefreshTotalTaskbarHeight, because that method reads
            // BaseHeight.
            _baseHeight = MainTaskbarBg.rectTransform.Height();
            RefreshTotalTaskbarHeight();
            // After this, a height change in any child taskbar recomputes the total.
            foreach (var t in AllTaskbars)
                t.ActiveHeight.OnValueChanged += RefreshTotalTaskbarHeight;
            
            var presMan = PresentationManager.Instance;
            // This only flips visibility. RefreshPresentationButtons reacts through the IsActive
            // subscription below.
            _presentationTaskbarButton.onClick.AddListener(() => PresentationTaskbar.SetActive(!PresentationTaskbar.IsActive));
            _presentationModeButton.onClick.AddListener(() => 
            {
                presMan.PresentationModeActive.Value = !presMan.PresentationModeActive.Value;
            });

            PresentationTaskbar.IsActive.OnValueChanged += RefreshPresentationButtons;
            presMan.PresentationModeActive.OnValueChanged += RefreshPresentationButtons;
            presMan.HasActivePresentation.OnChanged += (hasActive) => _presentationModeButton.interactable = hasActive;
            // Syncs the button widths and sprite once with the current state, before any change
            // event fires.
            RefreshPresentationButtons();

            // Besides setting interactable, this handler turns presentation mode off when no
            // presentation is active.
            Action<bool> onHasPresentationChanged = (hasPres) => 
            {
                _presentationModeButton.interactable = hasPres;
                if(!hasPres)
                    presMan.PresentationModeActive.Value = false;
            };
            presMan.HasActivePresentation.OnChanged += onHasPresentationChanged;
            // Runs once with the current value so the button and mode start in a consistent state.
            onHasPresentationChanged((bool)presMan.HasActivePresentation);
        }

        public void SetTheme(IUiStyle style)
        {
            _style = style;
            MainTaskbarBg.color = style.UiDark;
            MainTaskbarBorder.color = style.UiBorderColor;
            TaskbarsBg.color = style.UiMediumDark;
            BgShadow.effectColor = style.UiDark.Alpha(0.2f);
            MenuBar.SetTheme(style);
            DorvorioLogo.sprite = style.EnvironmentIcon;

            _presentationButtonsContainer.GetComponent<Graphic>().color = style.UiMedium;
            _presentationTaskbarButton.SetSelectableColors(SelectableStyle.Icon);
            _presentationModeButton.SetSelectableColors(SelectableStyle.Icon);
            _presentationTaskbarButton.GetComponent<Image>().color = style.UiMedium;
            _presentationModeButton.GetComponent<Image>().color = style.UiMedium;

            ViewTaskbars.SetTheme(style);
            PresentationTaskbar.SetTheme(style);
            SelectionTaskbar.SetTheme(style);
            _switchThemePrefab.SetTheme(style);
            Search.SetTheme(style);
            ProfileButton.SetSelectableColors(SelectableStyle.Icon, ProfileButtonIcon);
            // This needs _style, which was assigned at the top of this method.
            HighlightActiveToggle();
            CanvasScaleToggleBg.color = style.UiMedium;
            // Setting isOn raises onValueChanged only when the value changes. The explicit call
            // covers a toggle that was already on.
            if (ApplicationSettings.UserPreferences.CanvasScale == smallScale)
            {
                Small.isOn = true;
                SetSmallScale(true);
            }
            else if (ApplicationSettings.UserPreferences.CanvasScale == mediumScale)
            {
                Medium.isOn = true;
                SetMediumScale(true);
            }
            else if (ApplicationSettings.UserPreferences.CanvasScale == largeScale) 
            {
                Large.isOn = true;
                SetLargeScale(true);
            }
        }

        /// <summary>
        /// Callback for GetUserInfo. Subscribing to updates keeps the profile picture current after
        /// later changes.
        /// </summary>
        void SetUserInfo(DorvorioUserInfo userInfo)
        {
            _dorvorioUserInfo = userInfo;
            userInfo.OnUserInfoUpdated += _ => RefreshUserImage();
            RefreshUserImage();
        }

        void RefreshUserImage()
        {
            // A null sprite means no picture is available, so the default icon is shown instead of
            // the image target.
            var img = _dorvorioUserInfo.ProfileImage.GetSprite();
            _hasUserImage = img != null;
            ProfileButtonIcon.gameObject.SetActive(!_hasUserImage);
            ProfileImageTarget.gameObject.SetActive(_hasUserImage);
            ProfileImageTarget.sprite = img;
            ProfileImageTarget.color = Color.white;
        }

        void SetCompanyLogo()
        {
            CompanyImage.sprite = SessionManager.Instance.CompanyLogo;
            CompanyImage.color = Color.white;
        }

        /// <summary>
        /// Each toggle reports both on and off. Only on applies a scale, but the highlight
        /// refreshes in both cases, so a toggle switching off loses its color.
        /// </summary>
        void SetSmallScale(bool on)
        {
            if (on)
                SetCanvasScale(smallScale);
            HighlightActiveToggle();
        }
        void SetMediumScale(bool on)
        {
            if (on)
                SetCanvasScale(mediumScale);
            HighlightActiveToggle();
        }
        void SetLargeScale(bool on)
        {
            if (on)
                SetCanvasScale(largeScale);
            HighlightActiveToggle();
        }

        /// <summary>
        /// Each label is colored by its own isOn, so any number of toggles can appear highlighted
        /// at once.
        /// </summary>
        private void HighlightActiveToggle()
        {
            Small.targetGraphic.GetComponentInChildren<TMP_Text>().color = Small.isOn ? _style.UiActivePrimary : _style.UiMainFontColor;
            Medium.targetGraphic.GetComponentInChildren<TMP_Text>().color = Medium.isOn ? _style.UiActivePrimary : _style.UiMainFontColor;
            Large.targetGraphic.GetComponentInChildren<TMP_Text>().color = Large.isOn ? _style.UiActivePrimary : _style.UiMainFontColor;
        }

        /// <summary>
        /// The value is saved as given. A value equal to none of the three presets is stored but
        /// causes no rescale.
        /// </summary>
        void SetCanvasScale(float value)
        {
            ApplicationSettings.UserPreferences.CanvasScale = value;
            if (value == smallScale)
            {
                UiManager.Instance.ScaleCanvases(smallScale + scaleRatio * 4);
            }
            if (value == mediumScale)
            {
                UiManager.Instance.ScaleCanvases(mediumScale + scaleRatio * 2); //Size is not the same as small!
            }
            if (value == largeScale)
            {
                UiManager.Instance.ScaleCanvases(largeScale + scaleRatio);
            }
        }

        /// <summary>
        /// Opens the browser at an admin portal address whose subdomain is the current user's
        /// tenant code.
        /// </summary>
        void OpenWebAdminPanel()
        {
            Application.OpenURL("https://" + SessionManager.Instance.CurrentUserTenantCode + ".admin.portal.example");
        }

        /// <summary>
        /// Requests the profile image from the web client, then opens the UserPanel.
        /// </summary>
        void OpenProfilePanel()
        {
            SessionManager.Instance.WebClient.GetUserProfileImage();
            MainPanels.OpenPanel<UserPanel>();
        }

        void RefreshPresentationButtons()
        {
            // The container is 40 wide when the presentation taskbar is closed and 70 when it is
            // open. The height stays at 25.
            float buttonWidth = 40, buttonWidthOn = buttonWidth + 30;
            var targetButtonsWidth = (bool)PresentationTaskbar.IsActive ? buttonWidthOn : buttonWidth;
            var presentationModeFader = _presentationModeButton.EnsureComponent<FadeableElement>();
            // Opening grows the container first and fades the mode button in on completion.
            // Closing fades the button out first and then shrinks the container. RightLayout is
            // rebuilt on every tween frame so its neighbours move with the resize.
            if((bool)PresentationTaskbar.IsActive)
                _presentationButtonsContainer.parent.RectTr().DOSizeDelta(new Vector2(targetButtonsWidth, 25), 0.2f).OnUpdate(() => LayoutRebuilder.ForceRebuildLayoutImmediate(RightLayout)).OnComplete(() => presentationModeFader.SetVisible(true));
            else
                presentationModeFader.SetVisible(false, () => _presentationButtonsContainer.parent.RectTr().DOSizeDelta(new Vector2(targetButtonsWidth, 25), 0.2f).OnUpdate(() => LayoutRebuilder.ForceRebuildLayoutImmediate(RightLayout)));
            // The locked sprite shows while presentation mode is active, the unlocked one
            // otherwise.
            _presentationModeButton.image.sprite = PresentationManager.Instance.PresentationModeActive.Value ? _lockedSprite : _unlockedSprite;
        }
        /// <summary>
        /// Enter and exit set IsHovered directly, so listeners see a change only when the pointer
        /// crosses the bar's bounds.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            IsHovered.Value = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            IsHovered.Value = false;
        }
    }
}
