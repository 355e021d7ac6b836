/*
 * Drives the started program from end to end. It writes a saved two-slide presentation into the
 * server store and has the presentation manager load it from the cloud. It then picks that
 * presentation in the taskbar dropdown, steps through the slides with the right arrow key, and
 * exports one PNG per slide into a folder chosen through the file browser. Loading and exporting
 * finish over later frames, so each step waits on FrameLoop rather than checking straight after
 * the call.
 */
using System.IO;
using System.Text;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.Media;
using Dorvorio.Models.Presentations;
using Dorvorio.Player;
using Dorvorio.Pres.Presentations;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The presentation bar in the started program, with a saved presentation loaded and none
    /// opened yet, as after a restart.
    /// </summary>
    [Collection("FrameLoop")]
    public class PresentationTaskbarTests
    {
        /// <summary>
        /// Scene path prefix of the presentation bar; control names are appended to it to find the
        /// dropdown and the export button.
        /// </summary>
        private const string Taskbar = "MainCanvasPrefab(Clone)/MainTaskbar/PresentationTaskbar/";

        [Fact]
        public void TheFirstListedPresentationOpensStepsOnArrowsAndExportsAnImagePerSlide()
        {
            var main = MainScene.Started;
            var presMan = PresentationManager.Instance;
            // Both slides share one 4x4 texture as their thumbnail; the test checks only the names
            // of the exported files, not their content.
            var thumbnail = new ImageJson(new Texture2D(4, 4));
            var saved = new PresentationJson(Presentation.New)
            {
                Slides = new[]
                {
                    new SlideJson { Name = "demo 12/13/2026", Number = 1, Thumbnail = thumbnail },
                    new SlideJson { Name = "demo 12/13/2026", Number = 2, Thumbnail = thumbnail }
                }
            };
            var id = saved.ContentId;
            var store = main.Server.Store;
            // The content is registered as a presentation owned by the signed-in user before its
            // file is stored, and the file name follows the "<id>_presentation.json" pattern that
            // the cloud load is expected to find.
            store.EnsureContent(id, ContentTypeConstants.Presentation, store.FindUser(MainScene.Email));
            store.PutFile(id, $"{id}_presentation.json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(saved)));
            presMan.LoadPresentationsFromCloud();
            // Exactly one presentation must be listed once loading is done, since the dropdown
            // index below depends on it.
            Assert.True(FrameLoop.RunUntil(() => presMan.GetAll().Length == 1, 500));

            // Per the test's name, value 1 is the first listed presentation, not 0; setting the
            // TMP_Dropdown value raises its change event, which opens the presentation.
            Commands.Find(Taskbar + "_presentationDropdownRow/_presentationDropdown").GetComponent<TMP_Dropdown>().value = 1;
            Assert.Equal(id, presMan.CurrentActive.ContentId);
            var slides = presMan.CurrentActive.SlideCollection;
            // No slide is active yet, so the first right arrow activates slide 0 and the second
            // activates slide 1; the two frames give the key press time to be read and acted on.
            UnityEngine.Input.TapKey(KeyCode.RightArrow);
            FrameLoop.Run(2);
            Assert.Same(slides[0], presMan.LastActivatedSlide.Value);
            UnityEngine.Input.TapKey(KeyCode.RightArrow);
            FrameLoop.Run(2);
            Assert.Same(slides[1], presMan.LastActivatedSlide.Value);

            // The "N" format gives the id as 32 hex digits without hyphens, so each run exports
            // into its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "dorvorio-slides-" + id.ToString("N"));
            // The folder is queued as the next file browser answer, so the export proceeds without
            // waiting on a dialog.
            FileBrowser.SetNextAnswer(folder);
            Commands.Click(Commands.Find(Taskbar + "_exportImagesButtonRow/_exportImagesButton"));
            // Exported files are named "<zero-based index> <slide name>", with the slashes of the
            // name turned into underscores. The test waits on the last file (index 1) and then
            // checks index 0.
            Assert.True(FrameLoop.RunUntil(() => File.Exists(Path.Combine(folder, "1 demo 12_13_2026.png")), 500));
            Assert.True(File.Exists(Path.Combine(folder, "0 demo 12_13_2026.png")));
            // A recursive delete removes the folder together with the exported images.
            Directory.Delete(folder, true);
        }
    }
}
