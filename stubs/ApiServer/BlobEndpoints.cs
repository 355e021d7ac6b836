// The backend stand-in: blob storage for the updater (changelog.json and the build zips, put by the
// Azure storage stand-in and read over plain HTTP) and for the shapefile exports: PUT and GET on
// /{container}/{blob}. Reads need no token, as from a public container.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class BlobEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPut("/{container}/{**blob}", async (HttpContext ctx, string container, string blob) =>
            {
                using var body = new MemoryStream();
                await ctx.Request.Body.CopyToAsync(body);
                store.PutBlob($"{container}/{blob}", body.ToArray());
                return Results.StatusCode(201);
            });

            app.MapGet("/{container}/{**blob}", (string container, string blob) =>
            {
                var data = store.GetBlob($"{container}/{blob}");
                return data == null ? Results.NotFound() : Results.Bytes(data, ContentEndpoints.MimeType(blob));
            });
        }
    }
}
