/*
 * Runs the Data Manager Studio scene end to end against an API server started for each test. The
 * constructor loads the scene, types the sign-in fields and waits for the login line. Each test
 * then clicks page controls and waits on the on-screen log. Click and LoadUploadAndGet both poll
 * the log text through FrameLoop, so a step passes only once the expected line has appeared the
 * asked number of times. Input files for the file dialog are written under one temporary folder
 * per test. Two tests also read the server's store directly to check what was uploaded or deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ApiServer;
using Dorvorio.Player;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.DataManagerStudio
{
    /// <summary>
    /// Data Manager Studio's pages as the start places them, signed in against a fresh backend
    /// stand-in: two files of one's own and a bad one loaded, uploaded and got from the cloud.
    /// </summary>
    [Collection("FrameLoop")]
    public class StudioPagesTests : IDisposable
    {
        /// <summary>
        /// Prefix of every scene path; page controls sit under Canvas + Page.
        /// </summary>
        private const string Canvas = "DataManagerStudioCanvas/";
        /// <summary>
        /// Unity names an instantiated prefab with a "(Clone)" suffix, so this path reaches the
        /// content page created at run time.
        /// </summary>
        private const string Page = "ContentPageRoot/ContentPagePrefab(Clone)/";
        /// <summary>
        /// Temporary folder unique to this test instance; it holds the player folder and every
        /// written input file.
        /// </summary>
        private readonly string _dir;
        /// <summary>
        /// Started for each test and stopped in Dispose, so store contents never carry over between
        /// tests.
        /// </summary>
        private readonly ApiServerApp _server;

        public StudioPagesTests()
        {
            _dir = Directory.CreateTempSubdirectory("dorvorio-studio").FullName;
            // Port zero lets the system choose a free port, which is why the scene is given
            // BaseUrl. The last argument seeds the one user whose tenant, name and password are
            // typed below.
            _server = ApiServerApp.Start("http://127.0.0.1:0", null, "demo@example.com:secret:Default");
            Scenes.Load(Scenes.DataManagerStudio, Path.Combine(_dir, "player"), _server.BaseUrl);
            // The login fields are only looked up after two frames have run.
            FrameLoop.Run(2);
            Commands.Type(Commands.Find(Canvas + "LoginContent/TenantNameRow/TenantName"), "Default");
            Commands.Type(Commands.Find(Canvas + "LoginContent/TenantIdRow/TenantId"), "1");
            Commands.Type(Commands.Find(Canvas + "LoginContent/UsernameRow/Username"), "demo@example.com");
            Commands.Type(Commands.Find(Canvas + "LoginContent/PasswordRow/Password"), "secret");
            // The constructor returns only once the log shows the success line, so every test
            // begins signed in.
            Click("LoginContent/LoginBtnRow/LoginBtn", "Login successful.");
        }

        /// <summary>
        /// Only the server is stopped; the temporary folder stays on disk.
        /// </summary>
        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Read fresh on each access, so polling predicates always see the latest log text.
        /// </summary>
        private static string Log => Commands.Find(Canvas + "LogTextRow/LogText").GetComponent<TMP_Text>().text;

        /// <summary>Clicks the canvas' object and runs frames until the log holds the line (count times).</summary>
        private static void Click(string path, string line, int count = 1)
        {
            Commands.Click(Commands.Find(Canvas + path));
            // Splitting on the line yields one piece more than its occurrences, so Length > count
            // needs at least count of them. For example, with count 2 and the line logged twice,
            // Split gives 3 pieces and the wait ends. The log is the failure message.
            Assert.True(FrameLoop.RunUntil(() => Log.Split(line).Length > count, 5000), Log);
        }

        /// <summary>
        /// Writes the text to a file of that name in the test's folder and returns the full path
        /// for the file dialog.
        /// </summary>
        private string Write(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Loads the files on the page (rows listed, the bad file's error logged), then uploads
        /// them (uploads answered) and gets the page's content from the cloud.
        /// </summary>
        private static void LoadUploadAndGet(string tab, int rows, int uploads, string got, params string[] files)
        {
            Commands.Click(Commands.Find(Canvas + tab));
            // Clearing the log first makes the occurrence counts in the following waits start from
            // zero for this tab, even when an earlier tab logged the same lines.
            Commands.Click(Commands.Find(Canvas + "ClearLogButtonRow/ClearLogButton"));
            // Queues the paths the next file dialog returns, so the Load click below receives
            // these files.
            FileBrowser.SetNextAnswer(files);
            Commands.Click(Commands.Find(Canvas + Page + "LoadRawFilesRow/LoadRawFiles"));
            // Waits for the exact number of rows the file list settles on; the error line for the
            // unreadable file must already be in the log by then.
            Assert.True(FrameLoop.RunUntil(() => Commands.Find(Canvas + Page + "LocalFilesList").transform.childCount == rows, 5000), Log);
            Assert.Contains("Error: ", Log);
            // uploads is the number of "Request succeeded" lines expected for this page.
            Click(Page + "UploadAllContentRow/UploadAllContent", "Request succeeded", uploads);
            Click(Page + "GetAllFromCloudBtnRow/GetAllFromCloudBtn", got);
        }

        [Fact]
        public void DataSourcePageCreatesTheFilledInSourcesAndGetsThem()
        {
            const string form = "DataSources/";
            var created = 0;
            // The empty third name leaves a field blank, so that create is expected to log the
            // parameter error instead of a status-code 200 line.
            foreach (var name in new[] { "Wells", "Seismic", "" })
            {
                // A new GUID is drawn before each entry, so each one is created with its own.
                Commands.Click(Commands.Find(Canvas + form + "RefreshGuidButtonRow/RefreshGuidButton"));
                Commands.Type(Commands.Find(Canvas + form + "NameInputRow/NameInput"), name);
                Commands.Type(Commands.Find(Canvas + form + "SourceInputRow/SourceInput"), "Survey");
                Commands.Type(Commands.Find(Canvas + form + "DescriptionInputRow/DescriptionInput"), name + " source");
                // The log is not cleared between rounds, so success lines accumulate: through
                // ++created the wait asks for 1, then 2 of them. The error round waits for its
                // first error line.
                Click(form + "CreateButtonRow/CreateButton", name == "" ? "Error: All parameters" : "DataSource Upload returned with status-code 200",
                    name == "" ? 1 : ++created);
            }

            // Getting two sources back from the cloud shows the blank-name entry was never
            // created.
            Click(form + "GetDataSourcesButtonRow/GetDataSourcesButton", "Got 2 data sources from cloud.");
        }

        [Fact]
        public void ProspectAndPlayPagesUploadEveryFeatureOfTheirFilesGetAndDeleteThem()
        {
            // Doubled braces are literal braces for string.Format; {0} is the property key and {1}
            // its value on a Point feature.
            var feature = "{{\"type\":\"Feature\",\"geometry\":{{\"type\":\"Point\",\"coordinates\":[2.5,60.1]}},\"properties\":{{\"{0}\":\"{1}\"}}}}";
            var collection = "{{\"type\":\"FeatureCollection\",\"features\":[{0}]}}";
            // a.json holds two features and b.json one, all with Name; bad.json uses Label instead
            // and is the file expected to log an error.
            var prospects = new[]
            {
                Write("a.json", string.Format(collection, string.Format(feature, "Name", "Alpha") + "," + string.Format(feature, "Name", "Beta"))),
                Write("b.json", string.Format(collection, string.Format(feature, "Name", "Gamma"))),
                Write("bad.json", string.Format(collection, string.Format(feature, "Label", "x")))
            };
            // All good features go up in one upload, answered by a single "Request succeeded".
            LoadUploadAndGet("ProspectsTab", 4, 1, "Got 1 Meta data from cloud.", prospects);

            // Three points, each carrying a play name in plyPlayNam.
            var plays = new[] { "Upper Jurassic", "Paleocene", "Triassic" }.Select(name => new NetTopologySuite.Features.Feature(
                new GeometryFactory().CreatePoint(new Coordinate(611549.6, 6653253.0)), new AttributesTable { { "plyPlayNam", name } })).ToArray();
            // a.shp gets the first two features and b.shp the last; the .shx and .dbf companions
            // written alongside are passed with each .shp.
            Shapefile.WriteAllFeatures(plays.Take(2), Path.Combine(_dir, "a.shp"));
            Shapefile.WriteAllFeatures(plays.Skip(2), Path.Combine(_dir, "b.shp"));
            var files = new[] { "a.shp", "a.shx", "a.dbf", "b.shp", "b.shx", "b.dbf" }.Select(f => Path.Combine(_dir, f)).ToList();
            // Plain text with a .shp extension, the file expected to fail loading.
            files.Add(Write("bad.shp", "not a shape"));
            LoadUploadAndGet("PlaysTab", 3, 1, "Got 1 Meta data from cloud.", files.ToArray());

            // The only user, seeded from the credentials given at server start.
            var user = _server.Store.Users[0];
            var played = _server.Store.Contents(user, c => (string)c["contentType"] == "NpdPublishedPlaysRaw").Single();
            // The upload's outline file holds all 3 features, so both shapefiles went into one
            // content entry.
            var uploaded = JObject.Parse(Encoding.UTF8.GetString(_server.Store.GetFile(Guid.Parse((string)played["id"]), "published_play_outlines.json")));
            Assert.Equal(3, ((JArray)uploaded["features"]).Count);
            Click(Page + "DeleteAllMetaContentRow/DeleteAllMetaContent", "Delete returned with status-code (200)");
            // After Delete All, no content of that type remains for the user.
            Assert.Empty(_server.Store.Contents(user, c => (string)c["contentType"] == "NpdPublishedPlaysRaw"));
        }

        [Fact]
        public void WellborePagesUploadEachFileToTheWellboreOfItsName()
        {
            // Wellbore features are seeded first so the uploaded files have wellbores with these
            // names to go to.
            var seed = Directory.CreateDirectory(Path.Combine(_dir, "seed")).FullName;
            var wells = new[] { "25/8-4", "15/9-19" };
            foreach (var well in wells)
            {
                // Slashes become underscores because '/' cannot appear in a file name; the Name
                // property keeps the slash form.
                File.WriteAllText(Path.Combine(seed, well.Replace('/', '_') + ".json"), "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Point\",\"coordinates\":[2.5,59.5]}," +
                    "\"properties\":{\"ContentType\":\"NpdWellbore\",\"DataType\":\"NpdWellbore\",\"Name\":\"" + well + "\"}}");
            }
            _server.Seed(seed);

            // devs stays a lazy query, so the .dev files are only written when
            // Append(...).ToArray() enumerates it below. Each file names its well in the WELL NAME
            // line and has two MD X Y Z rows.
            var devs = wells.Select(w => Write(w.Replace('/', '_') + ".dev", "# WELL NAME: " + w + "\n# WELL KB: 25\nMD X Y Z\n0 456000 6500000 25\n1000 456010 6500020 -974.5\n"));
            // One upload per wellbore, so two success lines are awaited; bad.dev has a column
            // header and no rows.
            LoadUploadAndGet("WellpathsTab", 3, 2, "Got 2 Meta data from cloud.", devs.Append(Write("bad.dev", "MD X Y\n")).ToArray());

            // Each LAS file names its well in WELL and has one PHIE value equal to the declared
            // NULL value.
            var las = wells.Select(w => Write(w.Replace('/', '_') + ".las", "~Well INFORMATION\n NULL.   -999.25 : NULL VALUE\n WELL.   " + w +
                " : WELL\n~Curve INFORMATION\n DEPT.M     : DEPTH\n PHIE.V/V   : POROSITY\n~A  DEPT  PHIE\n1500.0  0.21\n1500.5  -999.25\n")).ToArray();
            // Holds only a version section; this is the file expected to log an error on both
            // tabs.
            var bad = Write("bad.las", "~Version INFORMATION\n garbage\n");
            LoadUploadAndGet("CpiTab", 3, 2, "Got 2 Meta data from cloud.", las.Append(bad).ToArray());
            // The same files serve a second tab: ToArray above wrote them once, and
            // LoadUploadAndGet clears the log so the counts restart.
            LoadUploadAndGet("CuttingsTab", 3, 2, "Got 2 Meta data from cloud.", las.Append(bad).ToArray());
        }
    }
}
