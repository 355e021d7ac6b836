/*
 * Runs DorvorioApiClient against an in-process ApiServerApp through login, upload and download,
 * search and spatial filtering, prospect updates, contour export and tenant sharing. The client
 * reports through callbacks, so Wait and LogIn block by pumping FrameLoop.RunUntil until a flag
 * set in the callback is true. The constructor gives each test its own FrameLoop directory, server
 * and client, and Dispose stops that server. xUnit does not run tests in the FrameLoop collection
 * in parallel.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ApiServer;
using BestHTTP;
using Dorvorio.IO.API;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Surfaces;
using EGIS.ShapeFileLib;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Api
{
    /// <summary>
    /// The API client against the backend stand-in, in process: each test has a fresh server with
    /// Ann (tenant Acme, id 1) and Bob (tenant Borealis, id 2).
    /// </summary>
    [Collection("FrameLoop")]
    public class DorvorioApiClientTests : IDisposable
    {
        private readonly ApiServerApp _server;
        private readonly DorvorioApiClient _client;

        public DorvorioApiClientTests()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-api").FullName);
            // Port 0 lets the system pick a free port, hence BaseUrl; each user is
            // email:password:tenant, as LogIn later sends them.
            _server = ApiServerApp.Start("http://127.0.0.1:0", null, "ann@example.com:secret:Acme", "bob@example.com:hunter2:Borealis");
            _client = new DorvorioApiClient(_server.BaseUrl + "/");
        }

        /// <summary>
        /// xUnit calls this after every test, so each test's server is stopped before the next one
        /// starts its own.
        /// </summary>
        public void Dispose() => _server.Dispose();

        /// <summary>
        /// The callback stores the response and sets done; if RunUntil gives up after its 5000
        /// limit the assert fails, so callers never receive the initial null.
        /// </summary>
        private static HTTPResponse Wait(Action<OnRequestFinishedDelegate> send)
        {
            HTTPResponse response = null;
            var done = false;
            send((req, res) => { response = res; done = true; });
            Assert.True(FrameLoop.RunUntil(() => done, 5000));
            return response;
        }

        /// <summary>
        /// The handler is attached before Login so a success raised while frames run is caught; a
        /// failed login leaves ok false and fails the assert.
        /// </summary>
        private static void LogIn(DorvorioApiClient client, string email, string password, string tenant, string tenantId)
        {
            var ok = false;
            client.OnLoginSuccess += () => ok = true;
            client.Login(email, password, tenant, tenantId);
            Assert.True(FrameLoop.RunUntil(() => ok, 5000));
        }

        [Fact]
        public void LoginKeepsTheTokenThatAuthenticatesLaterCalls()
        {
            // Before login the same call gets 401, so the later success shows the client sends the
            // token it stored.
            Assert.Equal(401, Wait(cb => _client.GetAllContentOfType("Prospect", cb)).StatusCode);

            LogIn(_client, "ann@example.com", "secret", "Acme", "1");

            Assert.True(Wait(cb => _client.GetAllContentOfType("Prospect", cb)).IsSuccess);
        }

        [Fact]
        public void WrongPasswordFiresLoginErrorWithTheStatus()
        {
            string error = null;
            var success = false;
            _client.OnLoginError += message => error = message;
            _client.OnLoginSuccess += () => success = true;

            _client.Login("ann@example.com", "wrong", "Acme", "1");

            // A wrong password reaches the client as status 500, not 401, and no success follows.
            Assert.True(FrameLoop.RunUntil(() => error != null, 5000));
            Assert.StartsWith("Login failed with message:", error);
            Assert.EndsWith("status code: 500", error);
            Assert.False(success);
        }

        [Fact]
        public void UploadedFileComesBackThroughItsDownloadUrlUntilTheContentIsDeleted()
        {
            LogIn(_client, "ann@example.com", "secret", "Acme", "1");
            var id = Guid.NewGuid();

            Assert.True(Wait(cb => _client.CreateContent(id, "Document", cb)).IsSuccess);
            Assert.True(Wait(cb => _client.Upload(id, Encoding.UTF8.GetBytes("Well 7/11-1 report"), "report.txt", cb)).IsSuccess);
            var content = JsonConvert.DeserializeObject<GetSingleContentModel>(Wait(cb => _client.GetContent(id, cb)).DataAsText);
            Assert.Equal("report.txt", Assert.Single(content.result.files).fileName);
            // The URL comes from the reply's result field and returns the uploaded bytes
            // unchanged.
            var url = JsonConvert.DeserializeObject<GetDownloadUrlModel>(Wait(cb => _client.GetDownloadUrl(id, "report.txt", cb)).DataAsText).result;
            Assert.Equal("Well 7/11-1 report", Wait(cb => _client.GetContentFromUrl(url, cb)).DataAsText);

            Assert.True(Wait(cb => _client.DeleteContent(id, cb)).IsSuccess);
            // After deletion the URL handed out earlier fails too, so deleting content withdraws
            // its file.
            Assert.False(Wait(cb => _client.GetContent(id, cb)).IsSuccess);
            Assert.False(Wait(cb => _client.GetContentFromUrl(url, cb)).IsSuccess);
        }

        [Fact]
        public void SearchFindsTheCosmosItemWhoseFieldMatchesAndNoneOtherwise()
        {
            LogIn(_client, "ann@example.com", "secret", "Acme", "1");
            var id = Guid.NewGuid();
            // One Feature is seeded, tied to id by ContentId, with its point at longitude 2.3,
            // latitude 56.9 (GeoJSON puts longitude first).
            var seed = Directory.CreateTempSubdirectory("dorvorio-seed").FullName;
            System.IO.File.WriteAllText(Path.Combine(seed, "7_11-1.json"), "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Point\",\"coordinates\":[2.3,56.9]},"
                + $"\"properties\":{{\"ContentId\":\"{id}\",\"ContentType\":\"NpdWellbore\",\"DataType\":\"NpdWellbore\",\"Name\":\"7/11-1\"}}}}");
            _server.Seed(seed);

            // The query Data Manager Studio sends to find a wellbore by name.
            Feature[] Find(string name)
            {
                var res = Wait(cb => _client.Search(new SearchFilterDto(
                    new QueryParameterDto("AND", "ContentType", "=", "NpdWellbore"),
                    new QueryParameterDto("AND", "properties.Name", "=", name)), cb));
                var model = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                // The result field is turned back into text and parsed as a GeoJSON Feature array.
                return JsonConvert.DeserializeObject<Feature[]>(model.result.ToString());
            }

            Assert.Equal(id.ToString(), Assert.Single(Find("7/11-1")).Properties["ContentId"].ToString());
            // A name that differs in one character gives an empty array, not an error.
            Assert.Empty(Find("7/11-2"));

            // Its filter data carries the geometry a spatial filter tests.
            Guid[] Within(double west) => JsonConvert.DeserializeObject<GetFilterResultModel>(Wait(cb => _client.Filter(new[]
            {
                new QueryParameterDto("AND", "ContentType", "=", "FilterData"),
                new QueryParameterDto("AND", "geometry", "ST_WITHIN", $"{{\"type\":\"Polygon\",\"coordinates\":[[[{west},56],[3,56],[3,57],[{west},57],[{west},56]]]}}")
            }, cb)).DataAsText).result;
            // The polygon spans longitude west to 3 and latitude 56 to 57: with west 2 the point
            // at 2.3 is inside; with west 2.5 it lies outside and nothing matches.
            Assert.Equal(id, Assert.Single(Within(2)));
            Assert.Empty(Within(2.5));
        }

        [Fact]
        public void CreateOrUpdateProspectKeepsOneFilterInfoPanelAndRawItemThatReferToIt()
        {
            LogIn(_client, "ann@example.com", "secret", "Acme", "1");
            var id = Guid.NewGuid();
            // GeoJSON.Net's Position takes latitude first; the ring closes on its first point.
            var outline = new Polygon(new[]
            {
                new LineString(new[] { new Position(59, 2), new Position(59, 2.5), new Position(59.5, 2.5), new Position(59, 2) })
            });
            // Saving the same id twice with different plays must update, not add: each check below
            // expects one item carrying the second play, Paleocene.
            foreach (var play in new[] { "Upper Jurassic", "Paleocene" })
            {
                var prospect = new NpdProspect("Gullhorn", id, ProspectType.Prospect, HydrocarbonCase.OilAndGas, play, outline);
                Assert.True(Wait(cb => _client.CreateOrUpdateProspect(prospect, "ImportModal", "ann", Country.Norway,
                    "prospect_import.json", cb)).IsSuccess);
            }

            var filter = JsonConvert.DeserializeObject<GetFilterDataForContentModel>(Wait(cb => _client.GetFilterDataForContent(id, cb)).DataAsText);
            // The one filter-data item refers back to the prospect's id.
            Assert.Equal(id.ToString(), Assert.Single(filter.result).ReferenceContentId);
            var info = JsonConvert.DeserializeObject<GetInfoPanelFromCosmosModel>(Wait(cb => _client.GetInfoPanelDataForContent(id, cb)).DataAsText);
            var panel = Assert.Single(info.result).TabsViewModel;
            Assert.Equal("Gullhorn", panel.Name);
            Assert.NotEmpty(panel.Tabs);
            Assert.DoesNotContain(null, panel.Tabs);
            var raw = JsonConvert.DeserializeObject<GetRawDataModel>(Wait(cb => _client.GetRawDataForContent("Prospect", id, cb)).DataAsText);
            Assert.Equal("Paleocene", Assert.Single(raw.result)["Play"].ToString());

            // Drawn under the data type the program builds map objects of; its attributes are those of the upload.
            var drawing = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(Wait(cb => _client.GetListCosmosItems(new System.Collections.Generic.List<Guid> { id }, cb)).DataAsText);
            Assert.Equal("NpdProspect", (string)Newtonsoft.Json.Linq.JArray.Parse(drawing.result.ToString())[0]["properties"]["DataType"]);
            var attributes = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(Wait(cb => _client.GetAllCosmosItemsOfType("FilterAttributes", cb)).DataAsText);
            // One FilterAttributes item with one Play attribute holding only Paleocene shows the
            // Upper Jurassic value was replaced, not kept.
            var attribute = Assert.Single(Assert.Single(JsonConvert.DeserializeObject<FilterAttributes[]>(attributes.result.ToString())).Attributes,
                a => a.Name == "Play");
            Assert.Equal(new[] { "Paleocene" }, ((Newtonsoft.Json.Linq.JArray)attribute.Value).ToObject<string[]>());
        }

        [Fact]
        public void ContoursOfAHeightMapComeBackAsLinesAtEachIntervalCrossed()
        {
            LogIn(_client, "ann@example.com", "secret", "Acme", "1");
            // Three columns of heights 0, 100 and 200 (0..255 over the grey range) from (0, 0) to (2, 2).
            var heightMap = new Texture2D(3, 3);
            // The grey ignores y, so all pixel rows are alike and each contour crosses them at a
            // fixed x.
            for (var x = 0; x < 3; x++)
            for (var y = 0; y < 3; y++)
                heightMap.SetPixel(x, y, new Color(x * 100 / 255f, x * 100 / 255f, x * 100 / 255f, 1));
            var ring = new LineString(new[] { new Position(0, 0), new Position(0, 2), new Position(2, 2), new Position(0, 0) });
            var surface = new SurfaceClient(new Surface("Top Brent", Guid.NewGuid(), "Surface", DataType.Surface, 31, "WGS84",
                new MultiPolygon(new[] { new Polygon(new[] { ring }) }))
            {
                SurfaceCoordinateUtilities = new SurfaceCoordinateUtilities { MinValueDepth = 0, MaxValueDepth = 255, SurfaceBoundaries = new double[] { 0, 0, 2, 2 } }
            });

            var res = Wait(cb => _client.ConvertSurfacePngContoursZip(heightMap.EncodeToPNG(), surface, 50, "WGS84", cb));

            var folder = Directory.CreateTempSubdirectory("dorvorio-contours").FullName;
            // The reply's result field holds the zipped shapefile as base64.
            using (var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(JsonConvert.DeserializeObject<GetDownloadUrlModel>(res.DataAsText).result))))
                zip.ExtractToDirectory(folder);
            using var shapes = new ShapeFile(Path.Combine(folder, "contours.shp"));
            // ELEV is found by name, and values are trimmed since shapefile attribute values are
            // padded to the field width.
            var elev = Array.IndexOf(shapes.GetAttributeFieldNames(), "ELEV");
            // Heights 0 to 200 with interval 50 cross levels 50, 100, 150 and 200, one record each
            // in that order.
            Assert.Equal(new[] { "50", "100", "150", "200" }, Enumerable.Range(0, shapes.RecordCount).Select(i => shapes.GetAttributeFieldValues(i)[elev].Trim()));
            var fifty = shapes.GetShapeData(0)[0];
            Assert.Equal(3, fifty.Length);
            // Level 50 is halfway between column 0 (height 0) and column 1 (height 100), so its
            // three points, as many as the pixel rows, all have X 0.5, which also shows boundaries
            // 0 to 2 put column n at x n.
            Assert.All(fifty, p => Assert.Equal(0.5, p.X, 6));
        }

        [Fact]
        public void ContentStaysInItsTenantUntilSharedWithAnother()
        {
            LogIn(_client, "ann@example.com", "secret", "Acme", "1");
            var bob = new DorvorioApiClient(_server.BaseUrl + "/");
            LogIn(bob, "bob@example.com", "hunter2", "Borealis", "2");
            var id = Guid.NewGuid();
            Assert.True(Wait(cb => _client.CreateContent(id, "Document", cb)).IsSuccess);

            // Content of the first tenant cannot be read from tenant 2 until it is shared.
            Assert.False(Wait(cb => bob.GetContent(id, cb)).IsSuccess);
            // Granting tenant 2 access to the id, with both boolean flags false, is enough for the
            // second client's read to succeed.
            Assert.True(Wait(cb => _client.TenantContentPermissions_Create(false, false, 2, id, cb)).IsSuccess);
            Assert.True(Wait(cb => bob.GetContent(id, cb)).IsSuccess);
        }
    }
}
