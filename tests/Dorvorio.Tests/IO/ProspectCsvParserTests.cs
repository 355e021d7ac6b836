using System;
using System.IO;
using ApiServer;
using Dorvorio.Player;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The prospect CSV dev tool in Data Manager Studio, as the start places it: a chosen CSV becomes
    /// one JSON file per row under the user's Desktop/output.
    /// </summary>
    [Collection("FrameLoop")]
    public class ProspectCsvParserTests
    {
        [Fact]
        public void ChosenCsvWithWktIsWrittenAsOneFeatureFilePerRowUnderTheDesktop()
        {
            var dir = Directory.CreateTempSubdirectory("dorvorio-prospectcsv").FullName;
            var csv = Path.Combine(dir, "prospects.csv");
            File.WriteAllText(csv, "Name,Shape,Play\n" +
                                   "Gullhorn,\"POLYGON ((2.0 59.0, 2.5 59.0, 2.5 59.5, 2.0 59.0))\",Upper Jurassic\n" +
                                   "Ravn,POINT (2.2 59.2),Paleocene\n");
            // .NET reads the user's Desktop from XDG_DESKTOP_DIR at each call: here a test folder the user has not got yet.
            var xdgDesktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(dir, "Desktop"));
            try
            {
                using var server = ApiServerApp.Start("http://127.0.0.1:0", null, "demo@example.com:secret:Default");
                Scenes.Load(Scenes.DataManagerStudio, Path.Combine(dir, "player"), server.BaseUrl);
                FrameLoop.Run(2);
                var output = Path.Combine(dir, "Desktop", "output");
                var button = Commands.Find("DataManagerStudioCanvas/ProspectCsvParser/FindCsvFileButton");

                FileBrowser.SetNextAnswer(csv);
                Commands.Click(button);
                Assert.True(FrameLoop.RunUntil(() => File.Exists(Path.Combine(output, "Ravn.json")), 200));

                File.WriteAllText(Path.Combine(output, "Old.json"), "{}");
                FileBrowser.SetNextAnswer(csv);
                Commands.Click(button);
                Assert.True(FrameLoop.RunUntil(() => !File.Exists(Path.Combine(output, "Old.json")), 200));
                var gullhorn = JObject.Parse(File.ReadAllText(Path.Combine(output, "Gullhorn.json")));
                Assert.Equal("Polygon", (string)gullhorn["geometry"]["type"]);
                Assert.Equal("Upper Jurassic", (string)gullhorn["properties"]["Play"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", xdgDesktop);
            }
        }
    }
}
