// The backend stand-in: content records, their files (upload, download URLs that point back at
// this server, thumbnails, shapefile export), user preference files and content permissions.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public static class ContentEndpoints
    {
        private const string C = Abp.Prefix + "Content/";
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static void Map(WebApplication app, Store store)
        {
            app.Api(store, "POST", C + "Create", async (ctx, me) =>
            {
                var body = await Abp.BodyJson(ctx);
                var id = Guid.Parse((string)Abp.Get(body, "id", "contentId") ?? "");
                var type = (string)Abp.Get(body, "contentType") ?? throw new FormatException("contentType is missing.");
                var existing = store.GetContent(id);
                if (existing != null && !store.Visible(existing, me))
                {
                    return Abp.Error(403, "The content belongs to someone else.");
                }

                var record = store.EnsureContent(id, type, me, (bool?)Abp.Get(body, "isPublic") ?? false, (bool?)Abp.Get(body, "isPublished") ?? false);
                return Abp.Ok(Dto(record, ctx));
            });

            app.Api(store, "GET", C + "Get", (ctx, me) =>
            {
                var record = Visible(store, me, Abp.QueryGuid(ctx, "id"));
                return Task.FromResult(record == null ? Abp.NotFound("No content with that id.") : Abp.Ok(Dto(record, ctx)));
            });

            app.Api(store, "GET", C + "GetAll", (ctx, me) => Task.FromResult(Abp.Ok(store.Contents(me).Select(c => Dto(c, ctx)))));

            app.Api(store, "GET", C + "GetAllContentOfType", (ctx, me) =>
            {
                var type = Abp.Query(ctx, "ContentType");
                return Task.FromResult(Abp.Ok(store.Contents(me, c => (string)c["contentType"] == type).Select(c => Dto(c, ctx))));
            });

            app.Api(store, "POST", C + "ContentList", async (ctx, me) =>
            {
                var ids = (await Abp.BodyJson(ctx)).Select(t => Guid.Parse((string)t)).ToList();
                return Abp.Ok(ids.Select(id => Visible(store, me, id)).Where(c => c != null).Select(c => Dto(c, ctx)));
            });

            // The body is the record as the client holds it; the files stay as uploaded.
            app.Api(store, "PUT", C + "Update", async (ctx, me) =>
            {
                var body = (JObject)await Abp.BodyJson(ctx);
                var record = Visible(store, me, Guid.Parse((string)Abp.Get(body, "id") ?? ""));
                if (record == null)
                {
                    return Abp.NotFound("No content with that id.");
                }

                foreach (var property in body.Properties().Where(p => !new[] { "id", "tenantId", "creatorUserId", "files" }
                             .Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
                {
                    var name = record.Properties().FirstOrDefault(p => p.Name.Equals(property.Name, StringComparison.OrdinalIgnoreCase))?.Name ?? property.Name;
                    record[name] = property.Value;
                }

                store.SaveContent(record);
                return Abp.Ok(Dto(record, ctx));
            });

            app.Api(store, "DELETE", C + "Delete", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "Id");
                return Task.FromResult(Visible(store, me, id) != null && store.DeleteContent(id) ? Abp.Ok(null) : Abp.NotFound("No content with that id."));
            });

            app.Api(store, "POST", C + "Upload", async (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "id");
                if (Visible(store, me, id) == null)
                {
                    return Abp.NotFound("No content with that id.");
                }

                var (fileName, data) = await Abp.FormFile(ctx, "file");
                store.PutFile(id, fileName, data);
                return Abp.Ok(FileUrl(ctx, id, fileName));
            });

            app.Api(store, "GET", C + "GetFile", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "id");
                var data = Visible(store, me, id) == null ? null : store.GetFile(id, Abp.Query(ctx, "fileName"));
                return Task.FromResult(data == null ? Abp.NotFound("No such file.") : Results.Bytes(data, MimeType(Abp.Query(ctx, "fileName"))));
            });

            app.Api(store, "DELETE", C + "DeleteFile", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "Id");
                return Task.FromResult(Visible(store, me, id) != null && store.DeleteFile(id, Abp.Query(ctx, "fileName"))
                    ? Abp.Ok(null) : Abp.NotFound("No such file."));
            });

            // A link like a SAS link: it works without a token until it expires.
            app.Api(store, "GET", C + "GetDownloadUrl", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "Id");
                var fileName = Abp.Query(ctx, "fileName");
                if (Visible(store, me, id) == null || store.GetFile(id, fileName) == null)
                {
                    return Task.FromResult(Abp.NotFound("No such file."));
                }

                var minutes = int.TryParse(Abp.Query(ctx, "minutes"), out var m) ? m : 10;
                var expires = DateTimeOffset.UtcNow.AddMinutes(minutes).ToUnixTimeSeconds();
                return Task.FromResult(Abp.Ok($"{FileUrl(ctx, id, fileName)}?expires={expires}"));
            });

            app.MapGet("/files/{id:guid}/{**fileName}", (HttpContext ctx, Guid id, string fileName) =>
            {
                if (long.TryParse(Abp.Query(ctx, "expires"), out var expires) && DateTimeOffset.UtcNow.ToUnixTimeSeconds() > expires)
                {
                    return Results.StatusCode(403);
                }

                var data = store.GetFile(id, fileName);
                return data == null ? Results.NotFound() : Results.Bytes(data, MimeType(fileName));
            });

            // The image is returned at its own size: no imaging library is served here to scale it.
            app.Api(store, "GET", C + "GetThumbnailFromUrl", async (ctx, me) =>
            {
                var data = await Fetch(store, Abp.Query(ctx, "Uri"));
                return data == null ? Abp.NotFound("The image could not be fetched.") : Abp.Ok(Convert.ToBase64String(data));
            });

            app.Api(store, "GET", C + "GetShapefileDownloadUrl", (ctx, me) =>
            {
                var ids = ctx.Request.Query["contentIds"].Select(s => Guid.TryParse(s, out var g) ? g : Guid.Empty).ToHashSet();
                var features = store.CosmosItems(me, c => ids.Contains(c.ContentId) && c.FileName == "DrawingData.json")
                    .Select(c => c.Document).ToList();
                if (features.Count == 0)
                {
                    return Task.FromResult(Abp.NotFound("None of the contents has drawing data."));
                }

                var name = Path.GetFileNameWithoutExtension(Abp.Query(ctx, "fileName"));
                name = string.IsNullOrWhiteSpace(name) ? "export" : name;
                var path = $"exports/{Guid.NewGuid()}/{name}.zip";
                store.PutBlob(path, ShapefileZip(name, features));
                return Task.FromResult(Abp.Ok($"{Abp.HostUrl(ctx)}/{path}"));
            });

            MapPreferences(app, store);
            MapPermissions(app, store);
        }

        private static void MapPreferences(WebApplication app, Store store)
        {
            app.Api(store, "POST", C + "UploadUnityPreferenceFile", async (ctx, me) =>
            {
                var form = await ctx.Request.ReadFormAsync();
                var email = form["email"].ToString();
                var fileName = form["fileName"].ToString();
                if (!Own(me, email))
                {
                    return Abp.Error(403, "Preference files can only be stored for yourself.");
                }

                var (_, data) = await Abp.FormFile(ctx, "file");
                store.PutPreference(email, fileName, data);
                return Abp.Ok(null);
            });

            app.Api(store, "GET", C + "GetUnityPreferenceFile", (ctx, me) =>
            {
                var email = Abp.Query(ctx, "email");
                var data = Own(me, email) ? store.GetPreference(email, Abp.Query(ctx, "fileName")) : null;
                return Task.FromResult(data == null ? Abp.NotFound("No such preference file.") : Results.Bytes(data, MimeType(Abp.Query(ctx, "fileName"))));
            });

            app.Api(store, "DELETE", C + "DeleteUnityPreferenceFile", (ctx, me) =>
            {
                var email = Abp.Query(ctx, "email");
                return Task.FromResult(Own(me, email) && store.DeletePreference(email, Abp.Query(ctx, "fileName"))
                    ? Abp.Ok(null) : Abp.NotFound("No such preference file."));
            });
        }

        private static void MapPermissions(WebApplication app, Store store)
        {
            app.Api(store, "POST", C + "EnableContentPermission", (ctx, me) =>
            {
                store.SetPermissionsEnabled(me.TenantId, true);
                return Task.FromResult(Abp.Ok(null));
            });

            app.Api(store, "POST", C + "DisableContentPermission", (ctx, me) =>
            {
                store.SetPermissionsEnabled(me.TenantId, false);
                return Task.FromResult(Abp.Ok(null));
            });

            app.Api(store, "GET", C + "GetAllPermissionsForContent", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "id");
                return Task.FromResult(Visible(store, me, id) == null
                    ? Abp.NotFound("No content with that id.")
                    : Abp.Ok(store.Permissions(p => (string)p["contentId"] == id.ToString())));
            });

            app.Api(store, "GET", C + "GetMyPermissionsForContent", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "id");
                return Task.FromResult(Visible(store, me, id) == null
                    ? Abp.NotFound("No content with that id.")
                    : Abp.Ok(store.Permissions(p => (string)p["contentId"] == id.ToString() && Store.Applies(p, me))));
            });

            var kinds = new (string path, PermissionType type, string ownerKey)[]
            {
                ("PublicContentPermissions", PermissionType.Public, null),
                ("TenantContentPermissions", PermissionType.Tenant, "tenantId"),
                ("UserContentPermissions", PermissionType.User, "userId"),
                ("OrganizationUnitContentPermissions", PermissionType.OrganizationUnit, "organizationUnitId"),
                ("RoleContentPermissions", PermissionType.Role, "roleId")
            };
            foreach (var (path, type, ownerKey) in kinds)
            {
                app.Api(store, "POST", Abp.Prefix + path + "/CreateOrEdit", async (ctx, me) =>
                {
                    var body = await Abp.BodyJson(ctx);
                    var contentId = Guid.Parse((string)Abp.Get(body, "contentId") ?? "");
                    if (Visible(store, me, contentId) == null)
                    {
                        return Abp.NotFound("No content with that id.");
                    }

                    var owner = ownerKey == null ? 0 : (int?)Abp.Get(body, ownerKey, "orgUnitId", "ownerId") ?? throw new FormatException($"{ownerKey} is missing.");
                    var permission = store.SavePermission(new JObject
                    {
                        ["id"] = (string)Abp.Get(body, "id", "permissionId"), ["contentId"] = contentId.ToString(), ["type"] = (int)type,
                        ["tenantId"] = type == PermissionType.Tenant ? owner : me.TenantId, ["ownerId"] = owner,
                        [ownerKey ?? "public"] = ownerKey == null ? (JToken)true : owner,
                        ["canWrite"] = (bool?)Abp.Get(body, "canWrite") ?? false, ["isAdmin"] = (bool?)Abp.Get(body, "isAdmin") ?? false
                    });
                    var sharedWith = type == PermissionType.User ? store.Users.FirstOrDefault(u => u.Id == owner && u.Id != me.Id) : null;
                    if (sharedWith != null)
                    {
                        store.Notify(sharedWith, $"{me.Email} shared content with you.", new JObject { ["ContentId"] = contentId.ToString() });
                    }

                    return Abp.Ok(permission);
                });

                app.Api(store, "DELETE", Abp.Prefix + path + "/Delete", (ctx, me) =>
                {
                    var id = Abp.Query(ctx, "Id");
                    return Task.FromResult(store.DeletePermissions(p => (string)p["id"] == id && (int)p["type"] == (int)type
                                                                        && Visible(store, me, Guid.Parse((string)p["contentId"])) != null) > 0
                        ? Abp.Ok(null) : Abp.NotFound("No such permission."));
                });

                if (ownerKey == null)
                {
                    continue;
                }

                var kind = path.Replace("ContentPermissions", "");
                app.Api(store, "DELETE", Abp.Prefix + path + $"/Delete{kind}Permission", (ctx, me) =>
                {
                    var contentId = Abp.QueryGuid(ctx, "contentId");
                    var owner = Abp.Query(ctx, ownerKey);
                    if (Visible(store, me, contentId) == null)
                    {
                        return Task.FromResult(Abp.NotFound("No content with that id."));
                    }

                    return Task.FromResult(store.DeletePermissions(p => (string)p["contentId"] == contentId.ToString()
                                                                        && (int)p["type"] == (int)type && (string)p["ownerId"] == owner) > 0
                        ? Abp.Ok(null) : Abp.NotFound("No such permission."));
                });
            }
        }

        // ---- helpers ----

        private static JObject Visible(Store store, User me, Guid id)
        {
            var record = store.GetContent(id);
            return record != null && store.Visible(record, me) ? record : null;
        }

        private static bool Own(User me, string email) => string.Equals(me.Email, email, StringComparison.OrdinalIgnoreCase);

        /// <summary>The record as the client reads it, each file with a URL back to this server.</summary>
        public static JObject Dto(JObject record, HttpContext ctx)
        {
            var dto = (JObject)record.DeepClone();
            var id = Guid.Parse((string)record["id"]);
            foreach (var file in dto["files"])
            {
                file["url"] = FileUrl(ctx, id, (string)file["fileName"]);
            }

            return dto;
        }

        public static string FileUrl(HttpContext ctx, Guid id, string fileName) =>
            $"{Abp.HostUrl(ctx)}/files/{id}/{Uri.EscapeDataString(fileName)}";

        public static string MimeType(string fileName) => Path.GetExtension(fileName ?? "").ToLowerInvariant() switch
        {
            ".json" or ".geojson" => "application/json",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".zip" => "application/zip",
            ".pdf" => "application/pdf",
            ".txt" or ".csv" or ".las" or ".dev" => "text/plain",
            _ => "application/octet-stream"
        };

        /// <summary>Bytes behind a URL: this server's files and blobs from the store, others over HTTP.</summary>
        private static async Task<byte[]> Fetch(Store store, string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }

            var path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            var parts = path.Split('/', 3);
            if (parts.Length == 3 && parts[0] == "files" && Guid.TryParse(parts[1], out var id))
            {
                return store.GetFile(id, parts[2]);
            }

            var blob = store.GetBlob(path);
            if (blob != null || uri.IsLoopback)
            {
                return blob;
            }

            try
            {
                return await Http.GetByteArrayAsync(uri);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// A zip of one shapefile per kind of geometry (points, lines, polygons), with the features'
        /// plain properties as attributes (names cut to the 10 characters dBASE allows).
        /// </summary>
        private static byte[] ShapefileZip(string name, List<JObject> features)
        {
            var factory = new GeometryFactory(new PrecisionModel(), 4326);
            var converted = features.Select(f => (geometry: ToGeometry(factory, f["geometry"] as JObject), properties: f["properties"] as JObject))
                .Where(f => f.geometry != null).ToList();
            var groups = converted.GroupBy(f => f.geometry.Dimension).ToList();
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var group in groups)
                {
                    var keys = group.SelectMany(f => f.properties?.Properties().Where(p => p.Value is JValue).Select(p => p.Name) ?? Enumerable.Empty<string>())
                        .Distinct().ToList();
                    var fieldNames = new Dictionary<string, string>();
                    foreach (var key in keys)
                    {
                        var field = key.Length > 10 ? key.Substring(0, 10) : key;
                        for (var n = 1; fieldNames.ContainsValue(field); n++) field = field.Substring(0, Math.Min(field.Length, 8)) + n;
                        fieldNames[key] = field;
                    }

                    var nts = group.Select(f => (IFeature)new Feature(f.geometry, new AttributesTable(keys.ToDictionary(k => fieldNames[k],
                        k => (object)Truncate(f.properties?[k]?.ToString() ?? ""))))).ToList();
                    var file = groups.Count == 1 ? name : $"{name}_{new[] { "points", "lines", "polygons" }[(int)group.Key]}";
                    var streams = new[] { new MemoryStream(), new MemoryStream(), new MemoryStream(), new MemoryStream() };
                    Shapefile.WriteAllFeatures(nts, streams[0], streams[1], streams[2], streams[3], Wgs84Wkt, System.Text.Encoding.UTF8);
                    var extensions = new[] { ".shp", ".shx", ".dbf", ".prj" };
                    for (var i = 0; i < 4; i++)
                    {
                        using var entry = archive.CreateEntry(file + extensions[i]).Open();
                        var bytes = streams[i].ToArray();
                        entry.Write(bytes, 0, bytes.Length);
                    }
                }
            }

            return zip.ToArray();
        }

        private static string Truncate(string value) => value.Length > 254 ? value.Substring(0, 254) : value;

        public const string Wgs84Wkt =
            "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";

        private static Geometry ToGeometry(GeometryFactory f, JObject geometry)
        {
            var c = geometry?["coordinates"];
            Coordinate Pos(JToken p) => new Coordinate((double)p[0], (double)p[1]);
            Coordinate[] Line(JToken l) => l.Select(Pos).ToArray();
            Polygon Poly(JToken p) => f.CreatePolygon(f.CreateLinearRing(Line(p[0])), p.Skip(1).Select(r => f.CreateLinearRing(Line(r))).ToArray());
            return (string)geometry?["type"] switch
            {
                "Point" => f.CreatePoint(Pos(c)),
                "MultiPoint" => f.CreateMultiPointFromCoords(Line(c)),
                "LineString" => f.CreateLineString(Line(c)),
                "MultiLineString" => f.CreateMultiLineString(c.Select(l => f.CreateLineString(Line(l))).ToArray()),
                "Polygon" => Poly(c),
                "MultiPolygon" => f.CreateMultiPolygon(c.Select(Poly).ToArray()),
                _ => null
            };
        }
    }
}
