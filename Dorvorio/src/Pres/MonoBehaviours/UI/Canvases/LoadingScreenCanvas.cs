/*
 * Drives the startup screen, which goes from log-in to loading and is then removed. Init themes
 * the canvas, fills the version label, initialises the child panels, shows the log-in page, may
 * show the .NET warning and enlarges the canvas reference resolution. SetLoginPage slides and
 * fades between the log-in and password-reset panels, keeping one tween per panel. When
 * SessionManager reports that sign-in has finished, the log-in panel is swapped for the loading
 * panel and OnLoadingScreenOn fires. When scene initialisation finishes, the whole object is
 * destroyed through CanvasBase.
 */
using System;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.LoadingScreen;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using Dorvorio.Startup.LocalData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    public class LoadingScreenCanvas : CanvasBase
    {
        public Image BackgroundImage;
        public Image ApplicationLogo;
        public TMP_Text VersionText;
        public LoadingSettingsUi LoadingSettingsPanel;
        public DotNetWarningUi DotNetWarningPanel;
        public LoadingScreenUi LoadingPanel;
        public LogInPanelUi LogInPanel;
        public SendPasswordRequestUi SendPwRequestPanel;


        /// <summary>
        /// Raised from ShowLoadingScreen after the loading panel is activated and its header is
        /// set.
        /// </summary>
        public event Action OnLoadingScreenOn;

        /// <summary>
        /// Only these three values are passed to SetCanvasScale, which matches them exactly. Each
        /// maps to a multiplier equal to the value plus scaleRatio times 4, 2 or 1, giving 1.46,
        /// 1.18 and 1.04.
        /// </summary>
        private float smallScale = 0.1f;
        private float mediumScale = 0.5f;
        private float largeScale = 0.7f;
        private float scaleRatio = 0.34f;

        /// <summary>
        /// The CanvasScaler's reference resolution as read in Init before any scaling. Every
        /// SetCanvasScale call scales from this stored value, so repeated calls never compound.
        /// </summary>
        private Vector2 _referenceResolution;

        /// <summary>
        /// The running slide tween of each page, kept so that the next SetLoginPage call can kill
        /// it before starting another.
        /// </summary>
        private Tween _loginTween;
        private Tween _passwordTween;

        public void Init()
        {
            ToggleBackground(true);
            SetTheme(ApplicationSettings.Theme.UiStyle);

            VersionText.text = GetVersionText();
            LoadingSettingsPanel.Init();
            LoadingPanel.Init();
            ShowLogInScreen();

            DotNetWarningPanel.gameObject.SetActive(false);

            CheckDotNetVersion();

            // Must be read before SetMediumScale, which multiplies this stored value.
            _referenceResolution = gameObject.GetComponent<CanvasScaler>().referenceResolution;
            SetMediumScale(true);


            // Sign-in completion swaps in the loading panel; the end of scene initialisation
            // destroys this canvas object.
            SessionManager.Instance.OnSignInFinished += ShowLoadingScreen;
            SceneInitBase.OnInitializationFinished += DestroyCanvas;
        }

        /// <summary>
        /// Builds, for example, "v.1.2 (beta)" for a beta build with version 1.2. Other build types
        /// get no tag and keep a trailing space after the version.
        /// </summary>
        string GetVersionText()
        {
            var stringValue = string.Empty;

            if (SceneInitBase.CurrentBuildType == SceneInitBase.BuildType.Development)
                stringValue = "(development)";
            if (SceneInitBase.CurrentBuildType == SceneInitBase.BuildType.Beta)
                stringValue = "(beta)";

            return "v." + Application.version + " " + stringValue;
        }

        /// <summary>
        /// Styles the log-in, password and loading panels. The settings and .NET warning panels are
        /// not passed the style here; the warning applies the theme in its own Init.
        /// </summary>
        protected override void SetTheme(IUiStyle style)
        {
            BackgroundImage.color = style.UiDark;
            ApplicationLogo.sprite = style.Logo;
            VersionText.StyleText(TextType.Regular);

            LoadingPanel.SetTheme(style);
            LogInPanel.SetTheme(style);
            SendPwRequestPanel.SetTheme(style);
        }

        private void ToggleBackground(bool backgroundOn)
        {
            BackgroundImage.gameObject.SetActive(backgroundOn);
        }


        public enum LoginPage
        {
            Login,
            ResetPassword
        }

        public LoginPage CurrentLoginPage { get; private set; }

        /// <summary>
        /// One page is visible at a time. The shown page fades in and slides to x 0, while the
        /// other fades out and slides off: the log-in page to x -400 and the reset page to x +400.
        /// With tween false, activation is immediate and the slide has zero duration.
        /// </summary>
        public void SetLoginPage(LoginPage page, bool tween = true)
        {
            CurrentLoginPage = page;

            var loginFader = LogInPanel.EnsureComponent<FadeableElement>();
            var passwordFader = SendPwRequestPanel.EnsureComponent<FadeableElement>();

            var loginVisible = page == LoginPage.Login;
            var passwordVisible = page == LoginPage.ResetPassword;

            var loginMoveX = loginVisible ? 0 : -400;
            var passwordMoveX = passwordVisible ? 0 : 400;

            if (tween)
            {
                // A fade does not activate a page that SetActiveImmediate turned off.
                (loginVisible ? loginFader : passwordFader).gameObject.SetActive(true);
                loginFader.SetVisible(loginVisible);
                passwordFader.SetVisible(passwordVisible);
            }
            else
            {
                loginFader.SetActiveImmediate(loginVisible);
                passwordFader.SetActiveImmediate(passwordVisible);
            }


            var time = tween ? 0.2f : 0;

            // Killing the previous tweens stops a half-finished slide from fighting the new one
            // when pages are switched quickly.
            _loginTween?.Kill();
            _passwordTween?.Kill();

            var easeFunc = Ease.OutCubic;
            _loginTween = loginFader.RectTr().DOAnchorPosX(loginMoveX, time).SetEase(easeFunc);
            _passwordTween = passwordFader.RectTr().DOAnchorPosX(passwordMoveX, time).SetEase(easeFunc);
        }


        public void ShowLogInScreen()
        {
            LoadingPanel.gameObject.SetActive(false);

            // Both pages receive this canvas in Init, and then the log-in page snaps into place
            // without animation.
            SendPwRequestPanel.Init(this);
            LogInPanel.gameObject.SetActive(true);
            LogInPanel.Init(this);

            SetLoginPage(LoginPage.Login, false);
        }

        /// <summary>
        /// Runs on SessionManager.OnSignInFinished. The password-reset panel is not touched here.
        /// </summary>
        private void ShowLoadingScreen()
        {
            ApplicationLogo.gameObject.SetActive(false);
            LogInPanel.gameObject.SetActive(false);
            LoadingPanel.gameObject.SetActive(true);

            LoadingPanel.UpdateLoadingHeaderText("Loading...");

            OnLoadingScreenOn?.Invoke();
        }

        /// <summary>
        /// The check runs only on a Windows standalone player; on other platforms the warning stays
        /// hidden as set in Init.
        /// </summary>
        private void CheckDotNetVersion()
        {
            if ((Application.platform == RuntimePlatform.WindowsPlayer) && (DotNetVersionTest.IsNeededVersionInstalled() == false))
            {
                DotNetWarningPanel.Init();
                DotNetWarningPanel.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// For example, mediumScale gives 0.5 + 0.34 × 2 = 1.18, so a 1000 × 500 reference becomes
        /// 1180 × 590. The value is matched by exact float equality, so only the three scale fields
        /// select a multiplier; any other value leaves scale at 0.
        /// </summary>
        private void SetCanvasScale(float value)
        {
            var scale = 0f;

            if (value == smallScale)
                scale = smallScale + (scaleRatio * 4);
            if (value == mediumScale)
                scale = mediumScale + (scaleRatio * 2);
            if (value == largeScale)
                scale = largeScale + (scaleRatio);


            var scaleX = _referenceResolution.x * scale;
            var scaleY = _referenceResolution.y * scale;

            var referenceResolution = new Vector2(scaleX, scaleY);


            gameObject.GetComponent<CanvasScaler>().referenceResolution = referenceResolution;
        }

        /// <summary>
        /// Each of these three setters acts only when on is true, so passing false changes nothing.
        /// Init uses the medium size.
        /// </summary>
        private void SetSmallScale(bool on)
        {
            if (on == true)
                SetCanvasScale(smallScale);
        }

        private void SetMediumScale(bool on)
        {
            if (on == true)
                SetCanvasScale(mediumScale);
        }

        private void SetLargeScale(bool on)
        {
            if (on == true)
                SetCanvasScale(largeScale);
        }
    }
}
