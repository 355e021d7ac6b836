/*
 * Each test resets the frame loop, starts an ApiServerApp seeded with two users of one tenant, and
 * creates the Managers object that SessionManager.Instance is made under. SignIn returns at once,
 * and its outcome arrives through events and properties that the test polls with
 * FrameLoop.RunUntil for up to 5000 ms. The tests cover a successful sign-in with profile and
 * tenant, an address containing a plus sign, and the failure messages. They also cover a save and
 * reload of UserSettings and DataSettings against the server's store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Models.API.Auth;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Models.ApplicationSettings.UserPreferences;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Startup;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Session
{
    /// <summary>
    /// Sign-in through SessionManager and the user's cloud settings, against a fresh backend
    /// stand-in per test; the production base URL points at it. FrameLoop.Reset tears down the
    /// scene, so SessionManager.Instance is made anew under "Managers" in each test.
    /// </summary>
    [Collection("FrameLoop")]
    public class SessionManagerTests : IDisposable
    {
        private readonly ApiServerApp _server;

        public SessionManagerTests()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-session").FullName);
            // Users are seeded as email:password:tenant, and the second address contains a plus
            // sign, which one test signs in with.
            _server = ApiServerApp.Start("http://127.0.0.1:0", null, "ann@example.com:secret:Acme", "bo+maps@example.com:secret:Acme");
            new GameObject("Managers");
            // Only the production URL points at the server, which matches the Production build
            // type set next.
            DorvorioConstants.ProdBaseUrl = _server.BaseUrl + "/";
            SceneInitBase.CurrentBuildType = SceneInitBase.BuildType.Production;
        }

        /// <summary>
        /// Stops the server after each test, since xUnit builds a new instance per test.
        /// </summary>
        public void Dispose() => _server.Dispose();

        [Fact]
        public void SignInFinishesAndBringsTheUsersProfileAndTenant()
        {
            var session = SessionManager.Instance;
            var finished = false;
            CurrentUserInfo got = null;
            // Handlers are attached before SignIn so that neither event can fire unobserved.
            session.OnSignInFinished += () => finished = true;
            session.WebClient.OnGotUserInfo += info => got = info;

            session.SignIn("ann@example.com", "secret");

            // Waiting on user info is enough, because OnSignInFinished must already have fired by
            // then.
            Assert.True(FrameLoop.RunUntil(() => got != null, 5000));
            Assert.True(finished);
            Assert.Equal("ann@example.com", got.EmailAddress);
            Assert.Equal("ann@example.com", session.CurrentUserInfo.EmailAddress);
            // The tenant name comes from the third field of the seeded user.
            Assert.Equal("Acme", session.CurrentUserTenantName);
        }

        [Fact]
        public void AnAddressWithAPlusSignSignsInAsItself()
        {
            var session = SessionManager.Instance;
            session.SignIn("bo+maps@example.com", "secret");

            Assert.True(FrameLoop.RunUntil(() => session.CurrentUserInfo != null, 5000));
            // The plus sign must reach the server intact, so the signed-in email equals the typed
            // one.
            Assert.Equal("bo+maps@example.com", session.CurrentUserInfo.EmailAddress);
        }

        [Fact]
        public void SignInFailsWithTheMessageForAnUnknownEmailOrAWrongPassword()
        {
            var session = SessionManager.Instance;
            var messages = new List<string>();
            // Every failure message is collected, and both sign-ins are started before any frame
            // runs.
            session.OnSignInFailed += messages.Add;

            session.SignIn("nobody@example.com", "secret");
            session.SignIn("ann@example.com", "wrong");

            // Both failures are awaited together, and Contains is used so the order they arrive in
            // does not matter.
            Assert.True(FrameLoop.RunUntil(() => messages.Count == 2, 5000));
            // An unknown email gives a readable message naming the address, while a wrong password
            // gives a message ending in status code 500.
            Assert.Contains("No account was found for nobody@example.com.", messages);
            Assert.Contains(messages, m => m.EndsWith("status code: 500"));
            // Neither attempt leaves a signed-in user.
            Assert.Null(session.CurrentUserInfo);
        }

        /// <summary>
        /// Also the user-preferences round trip through IValueStorage (StoredPreferences over
        /// CloudJsonValueStorage is what UserSettings.Preferences is).
        /// </summary>
        [Fact]
        public void NewUserStartsEmptyAndStoredSettingsLoadBackInFreshSettings()
        {
            var session = SessionManager.Instance;
            session.SignIn("ann@example.com", "secret");
            Assert.True(FrameLoop.RunUntil(() => session.CurrentUserInfo != null, 5000));
            // Both static events increment this counter, so 2 means the first pair of loads has
            // finished and 4 the second pair.
            var loaded = 0;
            Action count = () => loaded++;
            // These are static events, so the handlers are removed in finally to keep later tests
            // from counting.
            UserSettings.OnGotCloudUserSettings += count;
            DataSettings.OnGotCloudDataSettings += count;
            try
            {
                var settings = new UserSettings();
                var data = new DataSettings();
                // Each LoadFromCloud fires its static event once the cloud reply has been handled.
                settings.LoadFromCloud();
                data.LoadFromCloud();
                Assert.True(FrameLoop.RunUntil(() => loaded == 2, 5000));
                // A user with nothing stored gets null preferences and an empty polygon list.
                Assert.Null(settings.Preferences);
                Assert.Empty(data.CustomPolygons);

                var starred = Guid.NewGuid();
                // Assigning the properties is what stores them; the test next waits on the server
                // store, with no save call in between.
                settings.Preferences = new UserPreferencesObject
                {
                    UiLayoutSettings = UiLayoutSettings.Default,
                    MainPanelsIndividualLayoutSettings = new MainPanelsIndividualLayoutSettings(),
                    ColorMappingCloudUserSettings = new WatchableList<ColorMappingCloudUserSetting>(),
                    DataSourceModalStarredItems = new WatchableList<Guid> { starred },
                    WellViewPrefs = new WellViewPreferences(),
                    Theme = 2, FontSize = 14f, Retina = false
                };
                // Position takes latitude, then longitude, and the ring is closed by repeating its
                // first point.
                var outline = new Polygon(new[]
                {
                    new LineString(new[] { new Position(59, 2), new Position(59, 2.5), new Position(59.5, 2.5), new Position(59, 2) })
                });
                data.CustomPolygons = new[] { new Feature(outline, new Dictionary<string, object> { ["Name"] = "Lease A" }) };
                // Waits until both documents exist on the server under the user's email: the
                // user-settings file name and DataSettings.json.
                Assert.True(FrameLoop.RunUntil(() => _server.Store.GetPreference("ann@example.com", FileNameConstants.UserSettings) != null
                                                     && _server.Store.GetPreference("ann@example.com", "DataSettings.json") != null, 5000));

                // New instances show that the values come from the server and not from memory.
                var freshSettings = new UserSettings();
                var freshData = new DataSettings();
                freshSettings.LoadFromCloud();
                freshData.LoadFromCloud();
                Assert.True(FrameLoop.RunUntil(() => loaded == 4, 5000));
                var preferences = freshSettings.Preferences;
                Assert.Equal(2, preferences.Theme);
                Assert.Equal(14f, preferences.FontSize);
                Assert.False(preferences.Retina);
                Assert.Equal(starred, Assert.Single(preferences.DataSourceModalStarredItems));
                // The polygon's Name property is read back through ToString.
                Assert.Equal("Lease A", Assert.Single(freshData.CustomPolygons).Properties["Name"].ToString());
            }
            finally
            {
                UserSettings.OnGotCloudUserSettings -= count;
                DataSettings.OnGotCloudDataSettings -= count;
            }
        }
    }
}
