/*
 * Runs the main scene's startup through a chain of callbacks. Start calls the base Init, sets up
 * error reporting, and shows the loading and updater canvases. Once the loading screen is on, it
 * waits for user info, and that arrival starts application settings and waits for both the cloud
 * user settings and cloud data settings events. When the second event arrives, StartLoadAndDraw
 * sets up theme, navigation and map. After the data manager reports its dependencies loaded, the
 * base class runs the startup steps one per frame and finally the UI managers.
 */
using System;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup.LocalData;
using JetBrains.Annotations;
using Sentry.Unity;
using UnityEngine;

namespace Dorvorio.Startup
{
    public class MainSceneInit : SceneInitBase
    {
        private bool _baseInitialized;

        private Action OnCloudPrefsReady;
        private int triggerCounter;

        [UsedImplicitly]
        public void Start()
        {
            // Guards against a second run of the whole startup if Start is called again on this
            // component.
            if (_baseInitialized)
                return;
            var networkHandler = new NetworkHandler();
            Init();
            PerformPlatformDependentChecks();
            InitiateLogin();

            Debug.Log("Current version: " + Application.version);

            _baseInitialized = true;
        }

        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            // Stop all coroutines first
            StopAllCoroutines();

            // Destroy all GameObjects immediately
            DestroyAllGameObjects();

            // Trigger garbage collection to free up memory
            GC.Collect();

            // Quit immediately
            Application.Quit();
        }

        private void DestroyAllGameObjects()
        {
            // Find all active GameObjects in the scene
            var allGameObjects = FindObjectsOfType<GameObject>();

            foreach (var obj in allGameObjects)
            {
                // The null check matters because destroying a parent also destroys its children.
                // Those children may still be in the array and then compare equal to null.
                if (obj != null && obj != gameObject) // Exclude this manager
                    DestroyImmediate(obj);
            }

            Debug.Log("All GameObjects destroyed immediately.");
        }

        private void PerformPlatformDependentChecks()
        {
            // Only the Windows standalone player reads .NET versions from the registry.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
                DotNetVersionTest.GetAndLogVersionsFromRegistry();
        }

        protected override void InitiateLogin()
        {
            var sentryOptions = new SentryUnityOptions();
            // Environment is the lowercased build type set in the base Awake, such as "beta", so
            // reported events are tagged by build.
            sentryOptions.Environment = Environment;
            SentryUnity.Init(sentryOptions);

            var loadingScreen =
                Instantiate(FindObjectOfType<Pres.MonoBehaviours.Container.PrefabContainer>().UiContainer.Canvases
                    ._loadingScreenCanvasPrefab);
            loadingScreen.transform.SetAsLastSibling();
            loadingScreen.Init();

            // Handlers run in the order added: the wait for user info is set up first, and then
            // the settings panel is disabled.
            loadingScreen.OnLoadingScreenOn += ValidateLogin;
            loadingScreen.OnLoadingScreenOn += loadingScreen.LoadingSettingsPanel.Disable;

            //UpdaterCanvas
            var updaterCanvas =
                Instantiate(FindObjectOfType<Pres.MonoBehaviours.Container.PrefabContainer>().UiContainer.Canvases
                    .UpdaterCanvasPrefab);
            updaterCanvas.transform.SetAsLastSibling();

            updaterCanvas.Init();
        }

        private void ValidateLogin()
        {
            // Only subscribes; GetCloudPrefs runs whenever the web client reports user info.
            SessionManager.Instance.WebClient.OnGotUserInfo += GetCloudPrefs;
        }

        private void GetCloudPrefs(Models.API.Auth.CurrentUserInfo userInfo)
        {
            ApplicationSettings.Init();
            UserSettings.OnGotCloudUserSettings += GotCloudSettings;
            DataSettings.OnGotCloudDataSettings += GotCloudSettings;
        }

        private void GotCloudSettings()
        {
            // Counts arrivals from either cloud-settings event. The second arrival starts loading,
            // and any later one does nothing because the count has passed 2.
            if (++triggerCounter == 2)
                StartLoadAndDraw();
        }

        protected override void StartLoadAndDraw()
        {
            // initialization queue
            ColorManager.Instance.GetAttributeColorMapping();
            // Runs again after Init, now that cloud settings have arrived, so the theme index is
            // read from UserPreferences at this point.
            SetTheme();
            InitializeNavigation();
            InitializeMap();
            DownloadData();
            // LoadScene, which runs the startup steps, waits until the data manager reports its
            // dependencies loaded.
            DataManager.Instance.CallOnDependenciesLoaded(LoadScene);
        }

        protected override void InitializeNavigation() =>
            _ = Pres.MonoBehaviours.Navigation.CameraManager.Instance;

        protected override void InitializeMap() => _ = MapManager.Instance;

        protected override void DownloadData()
        {
            // Only reports progress 0.1 with its text; nothing else happens here.
            InvokeOnStepStarted("Downloading data...", .1f);
        }

        /// <summary>
        /// The base DoSteps runs these in order, one per frame. Each empty step still adds a frame
        /// that shows its text and progress.
        /// </summary>
        protected override StartupStep[] StartupSteps() =>
            new[]
            {
                new StartupStep("Initializing data...", .7f, InitializeBaseContent),
                new StartupStep("Drawing data...", .8f, DrawData),
                new StartupStep("Finishing initialization...", .95f, () => { }),
                new StartupStep("Finishing initialization...", .95f, () => { }),
                new StartupStep("Finishing initialization...", .95f, () => { }),
                new StartupStep("Finishing initialization...", 1f, () => { }),
                new StartupStep("Finishing initialization...", 1f, () => { })
            };

        private void InitializeBaseContent()
        {
            _ = ContentManager.Instance; // just initialize 
            _ = LayerManager.Instance;
        }

        protected override void DrawData()
        {
            ContentManager.Instance.LoadAndDrawLastUsedData();
            _ = ColorManager.Instance;
            _ = Pres.MapObjects.Tags.TagsManager.Instance;

            MakeClusters();

            // The layers modal opens unless HideDataSourcesOnStartup is true; missing preferences
            // count as not hidden.
            if (ApplicationSettings.UserPreferences?.HideDataSourcesOnStartup != true)
                UiManager.Instance.Canvases.MainCanvas.ModalsContainer.Open<Pres.MonoBehaviours.UI.Modals.LayersModal>();
        }

        private void DrawCustomData()
        {
        }

        private void MakeClusters()
        {
            // Logs the failure and rethrows, so DrawData stops before the layers modal. The
            // startup coroutine then ends without marking initialization finished.
            try
            {
                ContentManager.Instance.InitClusters();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Debug.Log("Stopped during InitClusters with Exception: " + e);
                throw;
            }
        }

        protected override void InitializeUi()
        {
            // Reads each Instance and discards it, for the side effect of the getter; the base
            // class calls this after all startup steps.
            _ = UiManager.Instance;
            _ = SelectionManager.Instance;
            _ = Pres.Input.InputHandler.Instance;
            _ = UndoManager.Instance;
        }
    }
}
