// The backend stand-in: cosmos items, the JSON documents stored per content item and file name
// (drawing data, filter data, data sources, comments, colours, …).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public static class CosmosEndpoints
    {
        private const string C = Abp.Prefix + "Content/";

        public static void Map(WebApplication app, Store store)
        {
            app.Api(store, "POST", C + "AddToCosmos", async (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "Id");
                var record = store.GetContent(id);
                if (record == null || !store.Visible(record, me))
                {
                    return Abp.NotFound("No content with that id.");
                }

                var (_, data) = await Abp.FormFile(ctx, "file");
                var document = Abp.Parse(Encoding.UTF8.GetString(data)) as JObject
                               ?? throw new FormatException("A cosmos item must be a JSON object.");
                var fileName = Abp.Query(ctx, "fileName");
                store.PutCosmos(id, string.IsNullOrEmpty(fileName) ? "Data.json" : fileName, document);
                return Abp.Ok(null);
            });

            app.Api(store, "GET", C + "GetAllCosmosItemsOfType", (ctx, me) =>
            {
                var type = Abp.Query(ctx, "contentType");
                return Task.FromResult(Abp.Ok(store.CosmosItems(me, c => c.ContentType == type).Select(c => c.Document)));
            });

            // Map objects (their drawing data) whose name holds the text, as the import lists show them.
            app.Api(store, "GET", C + "GetAllCosmosItemsWithName", (ctx, me) =>
            {
                var text = Abp.Query(ctx, "assetName");
                var items = store.CosmosItems(me, c => c.FileName == "DrawingData.json")
                    .Select(c => (item: c, props: c.Document["properties"] as JObject ?? c.Document))
                    .Where(x => ((string)x.props["Name"] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase))
                    .Select(x => new JObject
                    {
                        ["ContentId"] = x.item.ContentId.ToString(), ["ContentType"] = x.item.ContentType,
                        ["DataType"] = x.props["DataType"], ["Name"] = x.props["Name"], ["ReferenceContentId"] = x.item.ContentId.ToString()
                    });
                return Task.FromResult(Abp.Ok(items));
            });

            // Per id its drawing data, or every document it has when it has none.
            app.Api(store, "POST", C + "CosmosItemsList", async (ctx, me) =>
            {
                var ids = (await Abp.BodyJson(ctx)).Select(t => Guid.Parse((string)t)).ToList();
                var byId = store.CosmosItems(me, c => ids.Contains(c.ContentId)).ToLookup(c => c.ContentId);
                var documents = new List<JObject>();
                foreach (var id in ids.Distinct())
                {
                    var items = byId[id].ToList();
                    var drawing = items.FirstOrDefault(c => c.FileName == "DrawingData.json");
                    documents.AddRange(drawing != null ? new[] { drawing.Document } : items.Select(c => c.Document));
                }

                return Abp.Ok(documents);
            });

            // The raw data of the given contents: documents of type "<contentType>Raw" that refer to them.
            app.Api(store, "POST", C + "RawDataForContentList", async (ctx, me) =>
            {
                var body = await Abp.BodyJson(ctx) as JObject ?? new JObject();
                var type = body.Properties().Select(p => p.Value).OfType<JValue>().Select(v => (string)v).FirstOrDefault() + "Raw";
                var ids = body.Properties().Select(p => p.Value).OfType<JArray>().FirstOrDefault()?.Select(t => (string)t)
                              .Select(s => Guid.TryParse(s, out var g) ? g.ToString() : s).ToHashSet() ?? new HashSet<string>();
                return Abp.Ok(store.CosmosItems(me, c => c.ContentType == type && ids.Contains((string)c.Document["ReferenceContentId"]))
                    .Select(c => c.Document));
            });

            app.Api(store, "DELETE", C + "DeleteCosmosFile", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "Id");
                var fileName = Abp.Query(ctx, "fileName");
                var type = Abp.Query(ctx, "contentType");
                var item = store.CosmosItems(me, c => c.ContentId == id && c.FileName == fileName && c.ContentType == type).FirstOrDefault();
                return Task.FromResult(item != null && store.DeleteCosmos(id, fileName) ? Abp.Ok(null) : Abp.NotFound("No such cosmos item."));
            });
        }
    }
}
