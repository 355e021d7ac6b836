using System.IO;
using System.Reflection;
using Dorvorio.Scripts.Pres.Temp;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The prospect CSV dev tool: a chosen CSV becomes one JSON file per row.
    /// </summary>
    [Collection("FrameLoop")]
    public class ProspectCsvParserTests
    {
        [Fact]
        public void ChosenCsvWithWktIsWrittenAsOneFeatureFilePerRow()
        {
            var dir = Directory.CreateTempSubdirectory("dorvorio-prospectcsv").FullName;
            FrameLoop.Reset(dir);
            var csv = Path.Combine(dir, "prospects.csv");
            File.WriteAllText(csv, "Name,Shape,Play\n" +
                                   "Gullhorn,\"POLYGON ((2.0 59.0, 2.5 59.0, 2.5 59.5, 2.0 59.0))\",Upper Jurassic\n" +
                                   "Ravn,POINT (2.2 59.2),Paleocene\n");
            var output = Path.Combine(dir, "output");
            var parser = new GameObject("ProspectCsvParser").AddComponent<ProspectCsvParser>();
            // The tool writes under the user's Desktop; here under the test folder instead.
            typeof(ProspectCsvParser).GetField("outputPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(parser, dir);

            FileBrowser.SetNextAnswer(csv);
            parser.FindCsvFile();
            // A fresh machine: the output folder is made on the first run.
            Assert.True(FrameLoop.RunUntil(() => File.Exists(Path.Combine(output, "Ravn.json")), 200));

            File.WriteAllText(Path.Combine(output, "Old.json"), "{}");
            FileBrowser.SetNextAnswer(csv);
            parser.FindCsvFile();
            Assert.True(FrameLoop.RunUntil(() => !File.Exists(Path.Combine(output, "Old.json")), 200));
            var gullhorn = JObject.Parse(File.ReadAllText(Path.Combine(output, "Gullhorn.json")));
            Assert.Equal("Polygon", (string)gullhorn["geometry"]["type"]);
            Assert.Equal("Upper Jurassic", (string)gullhorn["properties"]["Play"]);
        }
    }
}
