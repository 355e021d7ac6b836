/*
 * Each test gets a fresh frame loop, a new ApiServerApp seeded with one user, and a
 * LoadingScreenCanvas created during a scene load and switched to its log-in page. The tests drive
 * the UI only through Commands.Find, Click and Type on hierarchy paths under the LoadingScreen
 * object. They then pump frames with FrameLoop.RunUntil until the backend's answer shows on
 * screen. Dispose stops the server after every test, because xUnit builds a new instance for each
 * test.
 */
using System;
using System.IO;
using ApiServer;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Dorvorio.Tests.Session
{
    /// <summary>
    /// The sign-in and password reset pages of the loading screen as the start places them, against
    /// a fresh backend stand-in.
    /// </summary>
    [Collection("FrameLoop")]
    public class LoadingScreenTests : IDisposable
    {
        /// <summary>
        /// Root prefix of every hierarchy path the tests look up.
        /// </summary>
        private const string Screen = "LoadingScreen/";
        private readonly ApiServerApp _server;
        private readonly LoadingScreenCanvas _canvas;

        public LoadingScreenTests()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-loading").FullName);
            // Port 0 picks a free port. Only the production URL is pointed at it, and that is why
            // the build type is set to Production next.
            _server = ApiServerApp.Start("http://127.0.0.1:0", null, "ann@example.com:secret:Acme");
            DorvorioConstants.ProdBaseUrl = _server.BaseUrl + "/";
            SceneInitBase.CurrentBuildType = SceneInitBase.BuildType.Production;
            // The Managers, EventSystem and canvas objects are created inside one BeginSceneLoad
            // scope, which is disposed before the log-in page is shown.
            using (FrameLoop.BeginSceneLoad())
            {
                new GameObject("Managers");
                new GameObject("EventSystem").AddComponent<EventSystem>();
                _canvas = new GameObject("LoadingScreen").AddComponent<LoadingScreenCanvas>();
            }
            _canvas.ShowLogInScreen();
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Reads the TMP_Text of an object under the loading screen by its relative path.
        /// </summary>
        private static string Text(string path) => Commands.Find(Screen + path).GetComponent<TMP_Text>().text;

        [Fact]
        public void ResetPageShowsSendsTheRequestAndGoesBack()
        {
            // The forgot-password button opens the reset page, where the address is typed and the
            // request is sent.
            Commands.Click(Commands.Find(Screen + "LogInPanel/_forgotPasswordButtonRow/_forgotPasswordButton"));
            Commands.Type(Commands.Find(Screen + "SendPwRequestPanel/_emailInputRow/_emailInput"), "ann@example.com");
            Commands.Click(Commands.Find(Screen + "SendPwRequestPanel/_sendButtonRow/_sendButton"));

            // The message text starts empty, so a non-empty value means the reply has arrived.
            Assert.True(FrameLoop.RunUntil(() => Text("SendPwRequestPanel/_messageTextRow/_messageText") != "", 5000));
            Assert.Equal("A link to set a new password has been sent to ann@example.com.", Text("SendPwRequestPanel/_messageTextRow/_messageText"));
            Commands.Click(Commands.Find(Screen + "SendPwRequestPanel/_backButtonRow/_backButton"));
            // The back button returns the canvas to the log-in page.
            Assert.Equal(LoadingScreenCanvas.LoginPage.Login, _canvas.CurrentLoginPage);
        }

        [Fact]
        public void TenantsExternalSignInIsOfferedOnlyWhenTheBackendHasAProvider()
        {
            // A reference to the external sign-in button is kept so its active state can be
            // checked after each attempt.
            var azure = _canvas.LogInPanel.transform.Find("_azureSignInButtonRow/_azureSignInButton").gameObject;
            Commands.Type(Commands.Find(Screen + "LogInPanel/_emailInputRow/_emailInput"), "ann@example.com");
            Commands.Type(Commands.Find(Screen + "LogInPanel/_passwordInputRow/_passwordInput"), "wrong");
            Commands.Click(Commands.Find(Screen + "LogInPanel/_signInButtonRow/_signInButton"));
            Assert.True(FrameLoop.RunUntil(() => Text("LogInPanel/_errorTextRow/_errorText") != "", 5000));
            // A failed sign-in against a backend with no provider leaves the button hidden. Twenty
            // more frames give any late update the chance to show it.
            FrameLoop.Run(20);
            Assert.False(azure.activeSelf);

            // Once a provider is registered in the server store, the next attempt with the same
            // inputs must bring the button up.
            _server.Store.AuthProviders.Add("OpenIdConnect:0d4f7a52-3c1e-4b8a-9f6e-2a5b7c9d1e30:https://login.microsoftonline.com/5b1a8c2e-7d4f-4e9a-b3c6-1f2e3d4c5b6a/v2.0");
            Commands.Click(Commands.Find(Screen + "LogInPanel/_signInButtonRow/_signInButton"));
            Assert.True(FrameLoop.RunUntil(() => azure.activeSelf, 5000));
        }
    }
}
