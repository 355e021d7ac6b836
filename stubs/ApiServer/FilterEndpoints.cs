// The backend stand-in: ContentFilter Search, Filter and GenericFilter, evaluated against the stored
// cosmos items. A query is a list of parameters (property path, comparator, value) joined left to
// right by their logical operator ("OR", anything else is AND, e.g. "INITIAL"); a parameter with a
// sub-query is a group. Spatial parameters (comparator naming WITHIN or INTERSECT) test the item's
// geometry against a GeoJSON geometry value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public static class FilterEndpoints
    {
        private const string F = Abp.Prefix + "ContentFilter/";

        public static void Map(WebApplication app, Store store)
        {
            // The body holds the query and optionally the fields to return; each hit then holds
            // ContentId and each field under its last path segment ("FilterValues.Status" → "Status").
            app.Api(store, "POST", F + "Search", async (ctx, me) =>
            {
                var body = await Abp.BodyJson(ctx);
                var query = body as JArray ?? body.Children<JProperty>().Select(p => p.Value).OfType<JArray>()
                    .FirstOrDefault(a => a.FirstOrDefault() is JObject) ?? new JArray();
                var fields = body.Children<JProperty>().Select(p => p.Value).OfType<JArray>()
                    .FirstOrDefault(a => a.Any() && a.All(t => t.Type == JTokenType.String))?.Select(t => (string)t).ToList();
                var hits = store.CosmosItems(me, c => Matches(c.Document, query)).Select(c => c.Document);
                return Abp.Ok(fields == null || fields.Count == 0 ? hits : hits.Select(d => Project(d, fields)));
            });

            // Both answer the ids of the map objects the hits are about: ReferenceContentId, or the
            // item's own ContentId when it refers to nothing.
            foreach (var path in new[] { "Filter", "GenericFilter" })
            {
                app.Api(store, "POST", F + path, async (ctx, me) =>
                {
                    var query = await Abp.BodyJson(ctx) as JArray ?? throw new FormatException("The body must be a list of query parameters.");
                    var ids = store.CosmosItems(me, c => Matches(c.Document, query))
                        .Select(c => Guid.TryParse((string)c.Document["ReferenceContentId"], out var r) ? r : c.ContentId)
                        .Distinct();
                    return Abp.Ok(ids);
                });
            }
        }

        public static JObject Project(JObject document, List<string> fields)
        {
            var projected = new JObject { ["ContentId"] = document["ContentId"] };
            foreach (var field in fields)
            {
                var value = Select(document, field);
                if (value != null)
                {
                    projected[field.Split('.').Last()] = value.DeepClone();
                }
            }

            return projected;
        }

        public static bool Matches(JObject document, JArray query)
        {
            bool? result = null;
            foreach (var parameter in query.OfType<JObject>())
            {
                var value = Evaluate(document, parameter);
                var or = string.Equals((string)Abp.Get(parameter, "LogicalOperator", "queryOp"), "OR", StringComparison.OrdinalIgnoreCase);
                result = result == null ? value : or ? result.Value || value : result.Value && value;
            }

            return result ?? true;
        }

        private static bool Evaluate(JObject document, JObject parameter)
        {
            var comparator = ((string)Abp.Get(parameter, "ComparisonOperator", "compareOp") ?? "").Trim().ToUpperInvariant();
            var value = Abp.Get(parameter, "Value");
            if (Abp.Get(parameter, "SubQuery", "subQueries") is JArray sub && sub.OfType<JObject>().Any())
            {
                if (comparator != "RANGE")
                {
                    return Matches(document, sub);
                }

                // The editor's range row: the first bound reads "low OP x", the second "x OP high".
                var bounds = sub.OfType<JObject>().ToList();
                return bounds.Select((b, i) =>
                {
                    var token = Select(document, (string)Abp.Get(b, "PropertyName", "key"));
                    var op = (string)Abp.Get(b, "ComparisonOperator", "compareOp");
                    return token != null && Compare(token, i == 0 && bounds.Count > 1 ? Mirror(op) : op, Abp.Get(b, "Value"));
                }).All(x => x);
            }

            var path = (string)Abp.Get(parameter, "PropertyName", "key");
            if (comparator.Contains("WITHIN") || comparator.Contains("INTERSECT"))
            {
                var area = value?.Type == JTokenType.String && ((string)value).TrimStart().StartsWith("{") ? Abp.Parse((string)value) as JObject : value as JObject;
                var own = string.IsNullOrEmpty(path) ? document["geometry"] ?? document["Geometry"] : Select(document, path);
                return area != null && own is JObject geometry &&
                       (comparator.Contains("WITHIN") ? Spatial.Within(geometry, area) : Spatial.Intersects(geometry, area));
            }

            var field = Select(document, path);
            return field != null && Compare(field, comparator, value);
        }

        /// <summary>A dotted path ("FilterValues.Reserves.Oil", "properties.Name"), or one not found on the item under its
        /// FilterValues (an attribute's name, "Status"); names match without regard to case.</summary>
        public static JToken Select(JObject document, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            JToken token = document;
            foreach (var part in path.Split('.'))
            {
                token = (token as JObject)?.GetValue(part, StringComparison.OrdinalIgnoreCase);
                if (token == null) return document["FilterValues"] is JObject values ? Select(values, path) : null;
            }

            return token.Type == JTokenType.Null ? null : token;
        }

        private static string Mirror(string op) => op?.Trim() switch
        {
            "<" => ">",
            "<=" => ">=",
            ">" => "<",
            ">=" => "<=",
            _ => op
        };

        /// <summary>
        /// Compares numbers as numbers, dates as dates, ids as ids and the rest as text without
        /// regard to case. An array field matches when any element does ("!=": when none does).
        /// </summary>
        public static bool Compare(JToken field, string comparator, JToken value)
        {
            var op = (comparator ?? "").Trim().ToUpperInvariant();
            if (field is JArray array)
            {
                return op == "!=" || op == "<>"
                    ? !array.Any(e => Compare(e, "=", value))
                    : array.Any(e => Compare(e, op == "ARRAY_CONTAINS" ? "=" : op, value));
            }

            if (value == null || field is JContainer) return false;
            int order;
            string a = Text(field), b = Text(value);
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) &&
                double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            {
                order = x.CompareTo(y);
            }
            else if (IsoDate.IsMatch(a) && IsoDate.IsMatch(b) &&
                     DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var d1) &&
                     DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var d2))
            {
                order = d1.CompareTo(d2);
            }
            else if (Guid.TryParse(a, out var g1) && Guid.TryParse(b, out var g2))
            {
                order = g1.CompareTo(g2);
            }
            else
            {
                order = string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            }

            return op switch
            {
                "=" or "==" or "ARRAY_CONTAINS" => order == 0,
                "!=" or "<>" => order != 0,
                "<" => order < 0,
                "<=" => order <= 0,
                ">" => order > 0,
                ">=" => order >= 0,
                "LIKE" or "CONTAINS" => a.Contains(b.Trim('%'), StringComparison.OrdinalIgnoreCase),
                "STARTSWITH" => a.StartsWith(b, StringComparison.OrdinalIgnoreCase),
                _ => false
            };
        }

        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}");

        private static string Text(JToken token) => token.Type == JTokenType.Date
            ? ((DateTime)token).ToString("o", CultureInfo.InvariantCulture)
            : token.Type == JTokenType.Float ? ((double)token).ToString("R", CultureInfo.InvariantCulture) : token.ToString();
    }

    /// <summary>Plain planar tests on GeoJSON coordinates (longitude, latitude).</summary>
    public static class Spatial
    {
        /// <summary>Every position of the geometry lies in one of the area's polygons.</summary>
        public static bool Within(JObject geometry, JObject area)
        {
            var polygons = Polygons(area);
            var positions = Positions(geometry["coordinates"]).ToList();
            return positions.Count > 0 && polygons.Count > 0 && positions.All(p => polygons.Any(poly => Inside(p, poly)));
        }

        public static bool Intersects(JObject a, JObject b)
        {
            var pa = Positions(a["coordinates"]).ToList();
            var pb = Positions(b["coordinates"]).ToList();
            var polyA = Polygons(a);
            var polyB = Polygons(b);
            if (pa.Any(p => polyB.Any(poly => Inside(p, poly))) || pb.Any(p => polyA.Any(poly => Inside(p, poly))))
            {
                return true;
            }

            var sa = Segments(a["coordinates"]).ToList();
            return Segments(b["coordinates"]).Any(s => sa.Any(t => Cross(s.Item1, s.Item2, t.Item1, t.Item2)));
        }

        /// <summary>The polygons of a Polygon or MultiPolygon, each a list of rings (outer first).</summary>
        private static List<List<List<(double x, double y)>>> Polygons(JObject geometry)
        {
            var c = geometry["coordinates"];
            var rings = (string)geometry["type"] switch
            {
                "Polygon" => new[] { c },
                "MultiPolygon" => c.Children().ToArray(),
                _ => Array.Empty<JToken>()
            };
            return rings.Select(p => p.Children().Select(r => r.Children().Select(Pos).ToList()).ToList()).ToList();
        }

        private static (double x, double y) Pos(JToken p) => ((double)p[0], (double)p[1]);

        private static IEnumerable<(double x, double y)> Positions(JToken coordinates)
        {
            if (coordinates is JArray array && array.Count >= 2 && array[0].Type != JTokenType.Array)
            {
                yield return Pos(array);
            }
            else if (coordinates is JArray nested)
            {
                foreach (var child in nested.SelectMany(Positions)) yield return child;
            }
        }

        /// <summary>The edges of every line or ring (lists of positions).</summary>
        private static IEnumerable<((double, double), (double, double))> Segments(JToken coordinates)
        {
            if (coordinates is not JArray array || array.Count == 0) yield break;
            if (array[0] is JArray first && first.Count >= 2 && first[0].Type != JTokenType.Array)
            {
                var line = array.Select(Pos).ToList();
                for (var i = 0; i + 1 < line.Count; i++) yield return (line[i], line[i + 1]);
            }
            else
            {
                foreach (var segment in array.SelectMany(Segments)) yield return segment;
            }
        }

        /// <summary>Even-odd test over the outer ring and the holes.</summary>
        private static bool Inside((double x, double y) p, List<List<(double x, double y)>> polygon)
        {
            var inside = false;
            foreach (var ring in polygon)
            {
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    if ((ring[i].y > p.y) != (ring[j].y > p.y) &&
                        p.x < (ring[j].x - ring[i].x) * (p.y - ring[i].y) / (ring[j].y - ring[i].y) + ring[i].x)
                    {
                        inside = !inside;
                    }
                }
            }

            return inside;
        }

        private static bool Cross((double x, double y) a, (double x, double y) b, (double x, double y) c, (double x, double y) d)
        {
            double Side((double x, double y) p, (double x, double y) q, (double x, double y) r) =>
                Math.Sign((q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x));
            return Side(a, b, c) * Side(a, b, d) < 0 && Side(c, d, a) * Side(c, d, b) < 0;
        }
    }
}
