// The backend stand-in: a small program in place of the platform's ABP-style REST API (which is not
// in this repository). It binds to --urls, keeps its data in memory and in the --data folder,
// signs in the users given with --user email:password:tenant[:name:surname], gives each tenant the
// settings of TenantSettings.json, loads the content items of --seed DIR and, with
// --content-permissions, starts with the tenants' content permissions on. Replies use the ABP
// envelope the client parses: {"result", "targetUrl", "success", "error", "unAuthorizedRequest", "__abp"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    /// <summary>
    /// The running server. Start it in process with <see cref="Start"/>; disposing it stops it.
    /// </summary>
    public sealed class ApiServerApp : IDisposable
    {
        private readonly WebApplication _app;

        /// <summary>The store behind the endpoints (users, content, files, cosmos items, blobs).</summary>
        public Store Store { get; }

        /// <summary>The bound address, e.g. "http://127.0.0.1:5080" (port 0 in the url picks a free port).</summary>
        public string BaseUrl { get; }

        private ApiServerApp(WebApplication app, Store store)
        {
            _app = app;
            Store = store;
            BaseUrl = app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
                .Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        }

        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5080", data = null, seed = null;
            var users = new List<string>();
            var providers = new List<string>();
            for (var i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--urls": url = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--user": users.Add(args[++i]); break;
                    case "--seed": seed = args[++i]; break;
                    case "--auth-provider": providers.Add(args[++i]); break;
                }
            }

            using var server = Start(url, data, users.ToArray());
            if (seed != null)
            {
                server.Seed(seed);
            }

            if (args.Contains("--content-permissions"))
            {
                server.Store.Users.Select(u => u.TenantId).Distinct().ToList().ForEach(t => server.Store.SetPermissionsEnabled(t, true));
            }

            server.Store.AuthProviders.AddRange(providers);
            Console.WriteLine($"Backend stand-in listening on {server.BaseUrl} (data: {data ?? "memory only"}, users: {server.Store.Users.Count})");
            server._app.WaitForShutdown();
            return 0;
        }

        /// <summary>
        /// Starts the server on url (127.0.0.1; port 0 picks a free one), with data kept in
        /// dataFolder (null: memory only) and users given as "email:password:tenant".
        /// </summary>
        public static ApiServerApp Start(string url, string dataFolder, params string[] users)
        {
            var store = new Store(dataFolder, users ?? Array.Empty<string>());
            LoadTenantSettings(store);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
            builder.Services.Configure<FormOptions>(f => f.MultipartBodyLengthLimit = long.MaxValue);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            // Paths are joined to the base url by plain concatenation in the client, so "//api/…"
            // arrives as well as "/api/…".
            app.Use((ctx, next) =>
            {
                if (ctx.Request.Path.HasValue && ctx.Request.Path.Value.Contains("//"))
                {
                    ctx.Request.Path = Regex.Replace(ctx.Request.Path.Value, "/{2,}", "/");
                }

                return next(ctx);
            });
            app.UseRouting();

            AuthEndpoints.Map(app, store);
            ContentEndpoints.Map(app, store);
            CosmosEndpoints.Map(app, store);
            FilterEndpoints.Map(app, store);
            SurfaceEndpoints.Map(app, store);
            BlobEndpoints.Map(app, store);

            app.StartAsync().GetAwaiter().GetResult();
            return new ApiServerApp(app, store);
        }

        /// <summary>
        /// Gives each tenant that lacks them the settings items of TenantSettings.json (one
        /// document per content type, seen by the whole tenant). The prospect properties carry the
        /// prospect Excel template: a blank workbook with the two sheets the export fills.
        /// </summary>
        private static void LoadTenantSettings(Store store)
        {
            var settings = (JArray)Abp.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TenantSettings.json")));
            foreach (var owner in store.Users.GroupBy(u => u.TenantId).Select(t => t.First()))
            {
                foreach (JObject document in settings)
                {
                    var type = (string)document["ContentType"];
                    if (store.Contents(owner, c => (string)c["contentType"] == type && (int)c["tenantId"] == owner.TenantId).Any())
                    {
                        continue;
                    }

                    var id = Guid.NewGuid();
                    store.EnsureContent(id, type, owner);
                    store.SavePermission(new JObject
                    {
                        ["contentId"] = id.ToString(), ["type"] = (int)PermissionType.Tenant, ["tenantId"] = owner.TenantId,
                        ["ownerId"] = owner.TenantId, ["canWrite"] = false, ["isAdmin"] = false
                    });
                    store.PutCosmos(id, type + ".json", (JObject)document.DeepClone());
                    if (type == "NpdProspectProperties")
                    {
                        using var workbook = new ClosedXML.Excel.XLWorkbook();
                        workbook.AddWorksheet("Prospect");
                        workbook.AddWorksheet("Case");
                        using var xlsx = new MemoryStream();
                        workbook.SaveAs(xlsx);
                        store.PutFile(id, "ProspectTemplate.xlsx", xlsx.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Loads each *.json file of folder, as the first user's: a GeoJSON feature whose
        /// properties give its ContentType, DataType (the draw name), optionally ReferenceDataType (the
        /// program's name of the data type) and Name, through the create path of an upload,
        /// so its derived items are made; or a cosmos item in the form the store keeps it
        /// (ContentId, FileName, ContentType, Document), made as CreateAndAddToCosmos makes it.
        /// </summary>
        public void Seed(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f))
            {
                var feature = (JObject)Abp.Parse(File.ReadAllText(file));
                if (feature["Document"] is JObject document)
                {
                    var id = Guid.TryParse((string)feature["ContentId"], out var g) ? g : Guid.NewGuid();
                    Store.EnsureContent(id, (string)feature["ContentType"], Store.Users.First());
                    Store.PutCosmos(id, (string)feature["FileName"], document);
                    continue;
                }

                // The items that refer to it are filed under the program's name of the data type (ReferenceDataType,
                // e.g. Licence), its drawing under the draw name (DataType, e.g. NpdLicence); one name serves both
                // where no ReferenceDataType is given.
                var props = (JObject)feature["properties"];
                var dataType = (string)props["ReferenceDataType"] ?? (string)props["DataType"];
                props.Remove("ReferenceDataType");
                SurfaceEndpoints.Derive(Store, Store.Users.First(), feature, (string)props["ContentType"], dataType,
                    (string)props["DataType"], ("", "seed", ""), p => (JObject)p.DeepClone());
            }
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }

    /// <summary>
    /// Shared plumbing of the endpoints: the ABP envelope, bodies, query values and the bearer check.
    /// </summary>
    public static class Abp
    {
        public const string Prefix = "/api/services/app/";

        public static IResult Ok(object result)
        {
            var envelope = new JObject
            {
                ["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result),
                ["targetUrl"] = null,
                ["success"] = true,
                ["error"] = null,
                ["unAuthorizedRequest"] = false,
                ["__abp"] = true
            };
            return Results.Text(envelope.ToString(Formatting.None), "application/json", Encoding.UTF8);
        }

        public static IResult Error(int status, string message, string details = null, bool unauthorized = false)
        {
            var envelope = new JObject
            {
                ["result"] = null,
                ["targetUrl"] = null,
                ["success"] = false,
                ["error"] = new JObject { ["code"] = 0, ["message"] = message, ["details"] = details, ["validationErrors"] = null },
                ["unAuthorizedRequest"] = unauthorized,
                ["__abp"] = true
            };
            return Results.Text(envelope.ToString(Formatting.None), "application/json", Encoding.UTF8, status);
        }

        public static IResult NotFound(string what) => Error(404, $"There is no such entity. {what}");

        /// <summary>
        /// Maps an endpoint that needs a signed-in caller: a known bearer token, and an
        /// Abp.TenantId header naming that user's tenant. Anything else gets 401.
        /// </summary>
        public static void Api(this IEndpointRouteBuilder app, Store store, string method, string path,
            Func<HttpContext, User, Task<IResult>> handler)
        {
            app.MapMethods(path, new[] { method }, async (HttpContext ctx) =>
            {
                var user = Caller(ctx, store);
                if (user == null)
                {
                    return Error(401, "Current user did not login to the application!", null, true);
                }

                try
                {
                    return await handler(ctx, user);
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidDataException || e is InvalidCastException)
                {
                    return Error(400, "Your request is not valid!", e.Message);
                }
            });
        }

        public static User Caller(HttpContext ctx, Store store)
        {
            var auth = ctx.Request.Headers["Authorization"].ToString();
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var user = store.UserForToken(auth.Substring(7).Trim());
            var tenant = ctx.Request.Headers["Abp.TenantId"].ToString();
            return user != null && tenant == user.TenantId.ToString() ? user : null;
        }

        public static async Task<string> BodyText(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        public static async Task<JToken> BodyJson(HttpContext ctx)
        {
            var text = await BodyText(ctx);
            return string.IsNullOrWhiteSpace(text) ? new JObject() : Parse(text);
        }

        /// <summary>Parses JSON keeping date strings as written (they are stored and handed back as sent).</summary>
        public static JToken Parse(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        /// <summary>The uploaded file of a multipart form (the part named name, else the first).</summary>
        public static async Task<(string fileName, byte[] data)> FormFile(HttpContext ctx, string name)
        {
            if (!ctx.Request.HasFormContentType)
            {
                throw new InvalidDataException("A multipart form with a file is expected.");
            }

            var form = await ctx.Request.ReadFormAsync();
            var file = form.Files.GetFile(name) ?? form.Files.FirstOrDefault()
                       ?? throw new InvalidDataException("The form holds no file.");
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            return (file.FileName, stream.ToArray());
        }

        public static string Query(HttpContext ctx, string name) => ctx.Request.Query[name].ToString();

        public static Guid QueryGuid(HttpContext ctx, string name) =>
            Guid.TryParse(Query(ctx, name), out var id) ? id : throw new FormatException($"'{name}' is not a valid id.");

        /// <summary>A property of a request body, matched without regard to case.</summary>
        public static JToken Get(JToken body, params string[] names)
        {
            if (body is JObject obj)
            {
                foreach (var name in names)
                {
                    var value = obj.GetValue(name, StringComparison.OrdinalIgnoreCase);
                    if (value != null && value.Type != JTokenType.Null)
                    {
                        return value;
                    }
                }
            }

            return null;
        }

        public static string HostUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";
    }
}
