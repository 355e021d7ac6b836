using System;
using System.IO;
using ApiServer;
using Dorvorio.Player;
using Dorvorio.Startup;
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
