/*
 * Abstract base for scene startup: it fixes the build type and environment in Awake, does shared
 * setup in Init, and runs the startup steps a subclass supplies. Subclasses call Init, SetTheme
 * and LoadScene from their own flow. LoadScene starts a coroutine that announces each step through
 * the static OnStepStarted event, waits for the end of the frame, and then performs the step.
 * After the last step it raises OnInitializationFinished and calls InitializeUi. Other code waits
 * for that point through CallOnInitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using Dorvorio.Pres.Theme;

namespace Dorvorio.Startup
{
    public abstract class SceneInitBase : MonoBehaviour
    {
        
        [SerializeField] private ScriptableTheme[] _themes;
        public ScriptableTheme[] Themes => _themes;
        
        [Space]
        [SerializeField] private ScriptableMapSetup[] _generalMapSetups;
        [Space]
        
        [Header("UI elements:")]
        public CursorIconSet CursorIcons;
        public DataTypeIconSet DataTypeIcons;
        public UserInterfaceIconSet UiIcons;
        public UserInterfaceElements UiElements;
        
        public enum BuildType
        {
            Development,
            Beta,
            Production
        }
        
        public static event Action OnInitializationFinished;
        public static event Action<string, float> OnStepStarted;

        public static bool InitializationFinished { get; set; }

        public static BuildType CurrentBuildType;
        
        public static Sprite CurrentEnvironmentIcon;

        [Space]
        [SerializeField] private BuildType _buildType;
        [SerializeField] private Sprite _devIcon;
        [SerializeField] private Sprite _uatIcon;
        [SerializeField] private Sprite _prodIcon;
        
        protected string Environment;

        [UsedImplicitly]
        private void Awake()
        {
            // Matches each build type to its inspector sprite; Beta uses the UAT sprite.
            Sprite GetEnvironmentSprite(BuildType type)
            {
                switch (type)
                {
                    case BuildType.Development:
                        return _devIcon;
                    case BuildType.Beta:
                        return _uatIcon;
                    case BuildType.Production:
                        return _prodIcon;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Runs before the static values below, so a build manifest, when present, replaces the
            // inspector's build type.
            GetBuildTypeFromUnityCloudBuildAtResource();
            CurrentBuildType = _buildType;
            CurrentEnvironmentIcon = GetEnvironmentSprite(_buildType);
            // Gives "development", "beta" or "production".
            Environment = _buildType.ToString().ToLower();
            // Uses the last entry of Screen.resolutions, in a window; an empty list would throw.
            Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, FullScreenMode.Windowed);
        }
        
        private void GetBuildTypeFromUnityCloudBuildAtResource()
        {
            // Only builds that ship this resource change the build type; without it, the
            // serialized value stays.
            var manifestJson = (TextAsset)Resources.Load("UnityCloudBuildManifest.json");
            if (manifestJson != null)
            {
                var manifestJsonString = manifestJson.text;
                var manifest = JsonConvert.DeserializeObject<Dictionary<string, object>>(manifestJsonString);
                // A manifest without an scmBranch key throws here. An unlisted branch only logs an
                // error and keeps the current value.
                var buildSource = (string)manifest["scmBranch"];
                switch (buildSource)
                {
                    case "develop":
                        _buildType = BuildType.Development;
                        break;
                    case "uat":
                        _buildType = BuildType.Beta;
                        break;
                    case "master":
                        _buildType = BuildType.Production;
                        break;
                    default:
                        Debug.LogError("Invalid build type");
                        break;
                }
            }
        }
       
        protected ITheme CurrentTheme;

        protected abstract void InitiateLogin();

        protected abstract void StartLoadAndDraw();
        protected abstract void DownloadData();
        protected abstract void InitializeMap();
        protected abstract void InitializeNavigation();
        protected abstract void DrawData();

        protected abstract void InitializeUi();

        /// <summary>
        /// Pairs progress text and a fraction with the work to run; StepStarted raises the static
        /// OnStepStarted event.
        /// </summary>
        protected class StartupStep
        {
            private readonly string _text;
            private readonly float _progress;
            private readonly Action _perform;

            public StartupStep(string text, float progress, Action perform)
            {
                _text = text;
                _progress = progress;
                _perform = perform;
            }

            public void StepStarted() => OnStepStarted?.Invoke(_text, _progress);

            public void Perform() => _perform.Invoke();
        }

        protected abstract StartupStep[] StartupSteps();

        protected void Init()
        {
            // Keeps the app running when its window loses focus.
            Application.runInBackground = true;

            InitializationFinished = false;

            //Make sure no instances are active!
            for (var i = 1; i < transform.childCount; i++)
            {
                // The loop starts at child 1, so child 0 stays. Destroy only takes effect at the
                // end of the frame, so childCount stays fixed while the loop runs.
                var manager = transform.GetChild(i).gameObject;
                print("Destroying manager from last session: " + manager.name);
                Destroy(manager);
            }

            LocalApplicationSettings.Init(CursorIcons, UiIcons, DataTypeIcons, UiElements);
            
            // The map setups are replaced only when the inspector lists some; otherwise the empty
            // default remains.
            if (_generalMapSetups.Length > 0)
                LocalApplicationSettings.InitGenericMapSetups(_generalMapSetups.Select(x => new MapSetup(x)).ToArray());

            SetTheme();
        }

        protected void SetTheme()
        {
            var themeIndex = ApplicationSettings.UserPreferences?.Theme ?? 0;
            // Null preferences or an index outside the list fall back to theme 0; with three
            // themes, an index of 5 gives 0. At least one theme must be assigned.
            if (themeIndex < 0 || themeIndex >= Themes.Length) themeIndex = 0;
            ITheme theme = new ThemeFromScriptableObject(Themes[themeIndex], themeIndex);
            ApplicationSettings.ActivateTheme(theme);
            CurrentTheme = theme;
        }

        protected void LoadScene()
        {
            StartCoroutine(DoSteps(StartupSteps()));
        }

        private IEnumerator DoSteps(StartupStep[] steps)
        {
            foreach (var step in steps)
            {
                step.StepStarted();
                // Yielding between announcing and performing lets a frame render the new text
                // before the work runs.
                yield return new WaitForEndOfFrame();
                step.Perform();
            }

            InitializationFinished = true;

            OnInitializationFinished?.Invoke();
            // Cleared after invoking, so each queued callback runs once; later callers of
            // CallOnInitialized run at once instead.
            OnInitializationFinished = null;
            InitializeUi();
        }

        protected void InvokeOnStepStarted(string text, float value)
        {
            OnStepStarted?.Invoke(text, value);
        }

        public static void CallOnInitialized(Action call)
        {
            // Runs the call now if startup is done, or else queues it until DoSteps finishes. The
            // event is static, so every SceneInitBase shares the queue.
            if (InitializationFinished)
                call.Invoke();
            else
                OnInitializationFinished += call;
        }
    }
}
