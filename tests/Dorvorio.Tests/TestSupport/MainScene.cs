using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Startup;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.Tests.TestSupport
{
    /// <summary>
    /// The Main scene as the user starts it: loaded as the Player loads it against the backend
    /// stand-in, and signed in through the sign-in panel. Like the player, a test process starts it
    /// once (the program's static state outlives a scene), so the tests that need it share it:
    /// StartTests starts it, the later ones (in the FrameLoop collection, after the other
    /// frame-loop tests) take <see cref="Started"/>.
    /// </summary>
    public sealed class MainScene
    {
        public const string Email = "demo@example.com";
        private const string LogInPanel = "_loadingScreenCanvasPrefab(Clone)/LogInPanel/";

        private static MainScene _shared;
        private readonly string _data;
        private readonly MainSceneInit _init;

        public ApiServerApp Server { get; }

        private MainScene()
        {
            _data = Path.Combine(Path.GetTempPath(), "dorvorio-start-" + Guid.NewGuid().ToString("N"));
            Server = ApiServerApp.Start("http://127.0.0.1:0", Path.Combine(_data, "server"), Email + ":secret:Default:Dana:Demo");
            AppDomain.CurrentDomain.ProcessExit += (_, __) => Release();
            // The permission manager keeps the web client of its first session; one built by an
            // earlier test would ask that test's stopped backend.
            typeof(Singleton<PermissionManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Scenes.Load(Scenes.Main, Path.Combine(_data, "player"), Server.BaseUrl);
            _init = UnityEngine.Object.FindObjectOfType<MainSceneInit>();
            FrameLoop.Run(2);

            Commands.Type(Commands.Find(LogInPanel + "_emailInputRow/_emailInput"), Email);
            Commands.Type(Commands.Find(LogInPanel + "_passwordInputRow/_passwordInput"), "secret");
            Commands.Click(Commands.Find(LogInPanel + "_signInButtonRow/_signInButton"));
        }

        /// <summary>Loads the scene and signs in; the caller runs the frames until the start has finished.</summary>
        public static MainScene SignIn()
        {
            if (_shared != null)
                throw new InvalidOperationException("The Main scene starts once per test process; take MainScene.Started.");
            return _shared = new MainScene();
        }

        /// <summary>The shared program, started and signed in, its start sequence finished.</summary>
        public static MainScene Started
        {
            get
            {
                var main = _shared ?? SignIn();
                if (main._init == null)
                    throw new InvalidOperationException("Another test has torn the started Main scene down.");
                if (!FrameLoop.RunUntil(() => SceneInitBase.InitializationFinished, 5000))
                    throw new TimeoutException("The Main scene did not finish its start.");
                return main;
            }
        }

        /// <summary>A data source of the user's in the backend, with one layer of the content, asked for as the
        /// program asks for one (DataManager.LoadDataSourceFromId); its id.</summary>
        public Guid LoadSource(string sourceName, string layerName, DataTypeInfoDto type, List<Guid> content)
        {
            var source = Guid.NewGuid();
            var layer = new SubLayerDto(Guid.NewGuid(), layerName, "", type, null, content);
            Server.Store.EnsureContent(source, "DataSource", Server.Store.FindUser(Email));
            Server.Store.PutCosmos(source, "DataSource.json", JObject.FromObject(new DataSourceDto(source, sourceName, "", DateTime.UtcNow, new List<SubLayerDto> { layer })));
            Singleton<DataManager>.Instance.LoadDataSourceFromId(source);
            return source;
        }

        private void Release()
        {
            Server.Dispose();
            try
            {
                Directory.Delete(_data, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
