// The backend stand-in: create-or-update of prospects, application areas and surfaces, which makes
// the derived data the client reads back (DrawingData.json, the FilterData, InfoPanelData and
// "<type>Raw" items that refer to the content, RawData.json and, for surfaces,
// SurfaceMetadataRaw.json), and the surface conversions.
// The conversions that need GDAL's rendering get plain stand-in answers in the zip form the client
// reads: hillshades are flat grey PNGs of the input's size and the Mercator step hands the height
// map back unchanged. The raw XYZ to PNG step (a grey-scale height map of the grid and its extent)
// and the contours (marching squares on the height map) are done for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.Operation.Linemerge;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    /// <summary>
    /// Registers the content routes on the web app through Abp.Api; each handler gets the request
    /// and the calling user. The prospect, application area and surface routes read one uploaded
    /// GeoJSON feature and pass it to Derive. Derive rejects existing content the caller cannot
    /// see, writes the content's files, and updates or adds the derived items matched by
    /// ReferenceContentId. It then rebuilds the type's FilterAttributes and TableAttributes from
    /// the FilterData items the caller can see. The conversion routes read an upload (first zip
    /// entry on zipped routes) or the stored RawData, and answer JSON or base64 zips; contours run
    /// ReadPng, then marching squares, then LineMerger.
    /// </summary>
    public static class SurfaceEndpoints
    {
        private const string C = Abp.Prefix + "Content/";

        public static void Map(WebApplication app, Store store)
        {
            app.Api(store, "POST", C + "CreateOrUpdateProspect", async (ctx, me) =>
            {
                var feature = await UploadedFeature(ctx, false);
                return Abp.Ok(Derive(store, me, feature, "Prospect", "Prospect", "NpdProspect", Origin(ctx), props => new JObject
                {
                    ["Type"] = props["Type"] ?? props["ProspectType"], ["Play"] = props["Play"]
                }));
            });

            app.Api(store, "POST", C + "CreateOrUpdateApplicationArea", async (ctx, me) =>
            {
                var feature = await UploadedFeature(ctx, false);
                var props = (JObject)feature["properties"];
                props["Operator"] ??= props["OperatorApplicantName"] ?? props["OperatorName"];
                return Abp.Ok(Derive(store, me, feature, "ApplicationArea", "ApplicationArea", "NpdApplication", Origin(ctx), p => new JObject
                {
                    ["ApplicationYear"] = p["ApplicationYear"], ["Operator"] = p["Operator"]
                }));
            });

            // The whole surface feature is its drawing data (the map reads UtmPosition, Domain,
            // GeodeticDatum and SurfaceCoordinateUtilities from it); its images go to the metadata file.
            app.Api(store, "POST", C + "CreateOrUpdateSurface", async (ctx, me) =>
            {
                var feature = await UploadedFeature(ctx, true);
                var drawing = Derive(store, me, feature, "Surface", "Surface", "NpdGeologicalSurface", Origin(ctx), props => (JObject)props.DeepClone());
                var props = (JObject)feature["properties"];
                var png = (string)props["OriginalImagePng"];
                var size = png == null ? (1, 1) : PngSize(Convert.FromBase64String(png));
                var metadata = new JObject
                {
                    ["ContentId"] = props["ContentId"], ["Metadata"] = props["Metadata"], ["OriginalSurfaceImage"] = png,
                    ["HeightMap"] = png, ["HillShade"] = Convert.ToBase64String(Png(size.Item1, size.Item2, _ => 128))
                };
                store.PutFile(Guid.Parse((string)props["ContentId"]), "SurfaceMetadataRaw.json", Encoding.UTF8.GetBytes(metadata.ToString()));
                return Abp.Ok(drawing);
            });

            app.Api(store, "POST", C + "CreateSurfacePngZip", async (ctx, me) =>
            {
                var (_, zip) = await Abp.FormFile(ctx, "file");
                return Abp.Ok(Convert.ToBase64String(ZipOf("result.json", HeightMapFromXyz(Encoding.UTF8.GetString(FirstEntry(zip))).ToString())));
            });

            foreach (var zipped in new[] { false, true })
            {
                var suffix = zipped ? "Zip" : "";
                app.Api(store, "POST", C + "ConvertSurfaceMercatorHillShade" + suffix, async (ctx, me) =>
                {
                    var png = await UploadedPng(ctx, zipped);
                    var (w, h) = PngSize(png);
                    var result = new JObject { ["HeightMap"] = Convert.ToBase64String(png), ["HillShade"] = Convert.ToBase64String(Png(w, h, _ => 128)) };
                    return Abp.Ok(zipped ? Convert.ToBase64String(ZipOf("result.json", result.ToString())) : result);
                });

                app.Api(store, "POST", C + "ConvertSurfaceHillShade" + suffix, async (ctx, me) =>
                {
                    var (w, h) = PngSize(await UploadedPng(ctx, zipped));
                    var result = new JObject { ["HillShading"] = Convert.ToBase64String(Png(w, h, _ => 128)) };
                    return Abp.Ok(zipped ? Convert.ToBase64String(ZipOf("result.json", result.ToString())) : result);
                });
            }

            app.Api(store, "POST", C + "ConvertSurfacePngToContoursZip", async (ctx, me) =>
            {
                var bounds = JsonConvert.DeserializeObject<double[]>(Abp.Query(ctx, "surfaceBoundary"));
                var png = await UploadedPng(ctx, true);
                return Abp.Ok(Convert.ToBase64String(Contours(png, bounds, double.Parse(Abp.Query(ctx, "minDepth"), CultureInfo.InvariantCulture),
                    double.Parse(Abp.Query(ctx, "maxDepth"), CultureInfo.InvariantCulture), double.Parse(Abp.Query(ctx, "interval"), CultureInfo.InvariantCulture))));
            });

            // From the stored surface (its height map and extent); null, which sends the client to
            // the PNG route, when it has none.
            app.Api(store, "POST", C + "ConvertSurfaceRawToContoursZip", (ctx, me) =>
            {
                var id = Abp.QueryGuid(ctx, "guid");
                var record = store.GetContent(id);
                var raw = record != null && store.Visible(record, me) ? store.GetFile(id, "RawData.json") : null;
                var props = raw == null ? null : Abp.Parse(Encoding.UTF8.GetString(raw))["properties"];
                var png = (string)props?["OriginalImagePng"];
                var utilities = props?["SurfaceCoordinateUtilities"] is JValue { Type: JTokenType.String } text ? Abp.Parse((string)text) : props?["SurfaceCoordinateUtilities"];
                var bounds = utilities?["SurfaceBoundaries"]?.ToObject<double[]>();
                return Task.FromResult(png == null || bounds == null ? Abp.Ok(null) : Abp.Ok(Convert.ToBase64String(Contours(Convert.FromBase64String(png), bounds,
                    (double)utilities["MinValueDepth"], (double)utilities["MaxValueDepth"], double.Parse(Abp.Query(ctx, "interval"), CultureInfo.InvariantCulture)))));
            });
        }

        // ---- create or update ----

        /// <summary>The uploaded GeoJSON feature (surfaces send it zipped as "&lt;name&gt;.txt").</summary>
        private static async Task<JObject> UploadedFeature(HttpContext ctx, bool zipped)
        {
            var (_, data) = await Abp.FormFile(ctx, "file");
            var feature = Abp.Parse(Encoding.UTF8.GetString(zipped ? FirstEntry(data) : data)) as JObject ?? new JObject();
            if (feature["properties"] is not JObject || feature["geometry"] is not JObject)
            {
                throw new FormatException("A GeoJSON feature with geometry and properties is expected.");
            }

            return feature;
        }

        /// <summary>The tag, source and country code an upload names in its query.</summary>
        private static (string tag, string source, string countryCode) Origin(HttpContext ctx) =>
            (Abp.Query(ctx, "tag"), Abp.Query(ctx, "source"), Abp.Query(ctx, "countryCode"));

        /// <summary>
        /// Stores the feature as the content's RawData.json, makes its DrawingData.json (base
        /// properties plus extra(properties), with a bbox; its DataType is drawingType, the name
        /// the program builds map objects of) and the FilterData (with the geometry), InfoPanelData
        /// and "&lt;type&gt;Raw" items that refer to it under dataType (reused on update), then the
        /// FilterAttributes and TableAttributes of the content type. Returns the drawing data.
        /// </summary>
        public static JObject Derive(Store store, User me, JObject feature, string contentType, string dataType, string drawingType,
            (string tag, string source, string countryCode) origin, Func<JObject, JObject> extra)
        {
            var props = (JObject)feature["properties"];
            var id = Guid.TryParse((string)props["ContentId"], out var g) && g != Guid.Empty ? g : Guid.NewGuid();
            var name = (string)props["Name"] ?? "";
            var (tag, source, countryCode) = origin;
            props["ContentId"] = id.ToString();
            props["ContentType"] ??= contentType;
            var record = store.GetContent(id);
            if (record != null && !store.Visible(record, me))
            {
                throw new FormatException("The content belongs to someone else.");
            }

            store.EnsureContent(id, contentType, me);
            store.PutFile(id, "RawData.json", Encoding.UTF8.GetBytes(feature.ToString(Formatting.None)));

            var drawingProps = new JObject { ["ContentType"] = contentType, ["ContentId"] = id.ToString(), ["Name"] = name };
            drawingProps.Merge(extra(props));
            drawingProps["DataType"] = drawingType;
            var drawing = new JObject { ["type"] = "Feature", ["geometry"] = feature["geometry"], ["properties"] = drawingProps, ["bbox"] = Bbox(feature["geometry"]) };
            store.PutCosmos(id, "DrawingData.json", drawing);

            var reference = new JObject
            {
                ["ReferenceContentId"] = id.ToString(), ["ReferenceContentType"] = contentType, ["ReferenceDataType"] = dataType,
                ["ReferenceContentName"] = name, ["Tag"] = tag, ["DataSource"] = source
            };
            var filter = (JObject)reference.DeepClone();
            filter["FilterValues"] = Plain(props);
            filter["geometry"] = feature["geometry"];
            PutDerived(store, me, id, "FilterData", "FilterData.json", filter);

            var info = (JObject)reference.DeepClone();
            info["TabsViewModel"] = new JObject { ["Name"] = name, ["DataType"] = dataType, ["TabsViewModel"] = InfoTabs(props) };
            PutDerived(store, me, id, "InfoPanelData", "InfoPanelData.json", info);

            var raw = (JObject)props.DeepClone();
            raw.Merge(reference);
            raw["Geometry"] = feature["geometry"];
            raw["CountryCode"] = countryCode;
            PutDerived(store, me, id, contentType + "Raw", "RawData.json", raw);
            DeriveAttributes(store, me, contentType, dataType);
            return drawing;
        }

        /// <summary>
        /// The FilterAttributes and TableAttributes items of a content and data type, from the
        /// filter values of all its FilterData: a string attribute lists the values met, a number
        /// has their range (named by the key, as the colour editor reads them back); the
        /// table's columns are the keys, Name first.
        /// </summary>
        private static void DeriveAttributes(Store store, User me, string contentType, string dataType)
        {
            var values = store.CosmosItems(me, c => c.ContentType == "FilterData" && (string)c.Document["ReferenceContentType"] == contentType
                                                    && (string)c.Document["ReferenceDataType"] == dataType)
                .SelectMany(c => ((JObject)c.Document["FilterValues"]).Properties())
                .Where(p => p.Name != "ContentId" && p.Name != "ContentType" && (p.Value is JValue { Type: not JTokenType.Null } || p.Value is JArray))
                .GroupBy(p => p.Name).ToList();
            var attributes = new JArray();
            foreach (var key in values)
            {
                var all = key.SelectMany(p => p.Value is JArray a ? a.Children() : new[] { p.Value }.AsEnumerable()).OfType<JValue>().ToList();
                var type = all.All(v => v.Type == JTokenType.Boolean) ? "BOOLEAN"
                    : all.All(v => v.Type == JTokenType.Integer) ? "LONG"
                    : all.All(v => v.Type == JTokenType.Integer || v.Type == JTokenType.Float) ? "DECIMAL" : "STRING";
                var numbers = type == "LONG" || type == "DECIMAL" ? all.Select(v => (double)v).ToList() : null;
                attributes.Add(new JObject
                {
                    ["Name"] = key.Key, ["ValueType"] = type, ["Operation"] = "PRIMITIVE",
                    ["Value"] = type == "STRING" ? new JArray(all.Select(v => v.ToString()).Distinct().OrderBy(v => v)) : null,
                    ["Range"] = numbers == null ? null : new JObject { ["Min"] = numbers.Min(), ["Max"] = numbers.Max() }
                });
            }

            PutDerived(store, me, "FilterAttributes", "FilterAttributes.json", c => (string)c["FilterContentType"] == contentType && (string)c["FilterDataType"] == dataType,
                new JObject { ["FilterContentType"] = contentType, ["FilterDataType"] = dataType, ["Source"] = me.TenantName, ["Attributes"] = attributes });
            var columns = new JArray(new[] { "Name" }.Concat(values.Select(k => k.Key).Where(k => k != "Name")));
            PutDerived(store, me, "TableAttributes", "TableAttributes.json", c => (string)c["TableContentType"] == contentType && (string)c["TableDataType"] == dataType,
                new JObject
                {
                    ["TableContentType"] = contentType, ["TableDataType"] = dataType,
                    ["Attributes"] = new JArray(new JObject { ["Name"] = contentType, ["Type"] = "COLUMN", ["Columns"] = columns })
                });
        }

        private static void PutDerived(Store store, User me, Guid referenceId, string contentType, string fileName, JObject document) =>
            PutDerived(store, me, contentType, fileName, d => (string)d["ReferenceContentId"] == referenceId.ToString(), document);

        /// <summary>Stores the document as the item of the content type that matches, or as a new one.</summary>
        private static void PutDerived(Store store, User me, string contentType, string fileName, Func<JObject, bool> matches, JObject document)
        {
            var existing = store.CosmosItems(me, c => c.ContentType == contentType && matches(c.Document)).FirstOrDefault();
            var id = existing?.ContentId ?? Guid.NewGuid();
            store.EnsureContent(id, contentType, me);
            document["id"] = id.ToString();
            document["ContentId"] = id.ToString();
            document["ContentType"] = contentType;
            store.PutCosmos(id, fileName, document);
        }

        /// <summary>The properties the filters can use: all but long texts (images) and arrays of objects.</summary>
        private static JObject Plain(JObject props)
        {
            var plain = new JObject();
            foreach (var p in props.Properties())
            {
                if (p.Value is JValue v && (v.Type != JTokenType.String || ((string)v).Length <= 2000) ||
                    p.Value is JObject || p.Value is JArray a && a.All(e => e is JValue))
                {
                    plain[p.Name] = p.Value.DeepClone();
                }
            }

            return plain;
        }

        /// <summary>A "General" text tab of the plain values, and a text tab per nested object.</summary>
        private static JArray InfoTabs(JObject props)
        {
            JObject Tab(string name, IEnumerable<JProperty> entries)
            {
                var content = new JObject();
                foreach (var e in entries)
                {
                    if (e.Value is JValue v && v.Type != JTokenType.Null && !(v.Type == JTokenType.String && ((string)v).Length > 2000))
                        content[e.Name] = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                    else if (e.Value is JArray a && a.All(x => x is JValue))
                        content[e.Name] = string.Join(", ", a.Select(x => x.ToString()));
                }

                return new JObject { ["TabType"] = "TextList", ["Name"] = name, ["Content"] = content };
            }

            var tabs = new JArray { Tab("General", props.Properties().Where(p => p.Name != "ContentId" && p.Name != "ContentType")) };
            foreach (var nested in props.Properties().Where(p => p.Value is JObject o && o.Properties().Any(x => x.Value is JValue)))
            {
                tabs.Add(Tab(nested.Name, ((JObject)nested.Value).Properties()));
            }

            return tabs;
        }

        private static JArray Bbox(JToken geometry)
        {
            var xs = new List<double>();
            var ys = new List<double>();

            void Walk(JToken c)
            {
                if (c is JArray a && a.Count >= 2 && a[0].Type != JTokenType.Array)
                {
                    xs.Add((double)a[0]);
                    ys.Add((double)a[1]);
                }
                else if (c is JArray nested)
                {
                    foreach (var child in nested) Walk(child);
                }
            }

            Walk(geometry?["coordinates"]);
            // Latitude first, as the program reads a bbox and writes its own (GeoJsonUtils.CreateAndAddBoundingBox).
            return xs.Count == 0 ? null : new JArray(ys.Min(), xs.Min(), ys.Max(), xs.Max());
        }

        // ---- surface conversions ----

        private static async Task<byte[]> UploadedPng(HttpContext ctx, bool zipped)
        {
            var (_, data) = await Abp.FormFile(ctx, "surfacePng");
            return zipped ? FirstEntry(data) : data;
        }

        /// <summary>
        /// XYZ text (x y z per line; other lines skipped) on a regular grid to a grey-scale height
        /// map (white = highest, columns by x, rows by y from the north) and its GDAL-style metadata.
        /// </summary>
        private static JObject HeightMapFromXyz(string text)
        {
            var points = new List<(double x, double y, double z)>();
            foreach (var line in text.Split('\n'))
            {
                var parts = line.Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 3 && TryNumber(parts[0], out var x) && TryNumber(parts[1], out var y) && TryNumber(parts[2], out var z))
                {
                    points.Add((x, y, z));
                }
            }

            if (points.Count == 0)
            {
                return new JObject { ["Error"] = "The file holds no x y z values." };
            }

            var xs = points.Select(p => p.x).Distinct().OrderBy(v => v).ToList();
            var ys = points.Select(p => p.y).Distinct().OrderByDescending(v => v).ToList();
            double minZ = points.Min(p => p.z), maxZ = points.Max(p => p.z);
            var column = xs.Select((v, i) => (v, i)).ToDictionary(t => t.v, t => t.i);
            var row = ys.Select((v, i) => (v, i)).ToDictionary(t => t.v, t => t.i);
            var grid = new byte[xs.Count * ys.Count];
            foreach (var p in points)
            {
                grid[row[p.y] * xs.Count + column[p.x]] = (byte)(maxZ > minZ ? 1 + Math.Round((p.z - minZ) / (maxZ - minZ) * 254) : 255);
            }

            string Corner(double x, double y) => $"{x.ToString(CultureInfo.InvariantCulture)}, {y.ToString(CultureInfo.InvariantCulture)}";
            double minX = xs.First(), maxX = xs.Last(), minY = ys.Last(), maxY = ys.First();
            var metadata = new JObject
            {
                ["Driver"] = "XYZ/ASCII Gridded XYZ", ["Files"] = "xyz", ["Size"] = $"{xs.Count},{ys.Count}",
                ["CornerCoordinates"] = new JObject
                {
                    ["UpperLeft"] = Corner(minX, maxY), ["LowerLeft"] = Corner(minX, minY), ["UpperRight"] = Corner(maxX, maxY),
                    ["LowerRight"] = Corner(maxX, minY), ["Center"] = Corner((minX + maxX) / 2, (minY + maxY) / 2)
                },
                ["Band1_Statistics_Min"] = minZ, ["Band1_Statistics_Max"] = maxZ
            };
            return new JObject
            {
                ["MetaData"] = metadata, ["OriginalPngImage"] = Convert.ToBase64String(Png(xs.Count, ys.Count, i => grid[i])),
                ["CorrectDepthValue"] = "false"
            };
        }

        private static bool TryNumber(string s, out double value) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        /// <summary>
        /// The contour lines of a height map (white = max, alpha 0 or, without alpha, grey 0 = no
        /// value; row 0 north) spread over bounds [minX, minY, maxX, maxY], every interval from
        /// min to max: marching squares on the grid, joined into lines, as a zipped shapefile of
        /// polylines with their ELEV.
        /// </summary>
        public static byte[] Contours(byte[] png, double[] bounds, double min, double max, double interval)
        {
            var (w, h, grey, alpha) = ReadPng(png);
            double Z(int r, int c)
            {
                var i = r * w + c;
                if (alpha != null ? alpha[i] == 0 : grey[i] == 0) return double.NaN;
                return min + (alpha != null ? grey[i] / 255.0 : (grey[i] - 1) / 254.0) * (max - min);
            }

            var factory = new GeometryFactory();
            Coordinate At(double r, double c) => new Coordinate(bounds[0] + c * (bounds[2] - bounds[0]) / Math.Max(w - 1, 1),
                bounds[3] - r * (bounds[3] - bounds[1]) / Math.Max(h - 1, 1));
            var streams = new[] { new MemoryStream(), new MemoryStream(), new MemoryStream(), new MemoryStream() };
            using (var writer = Shapefile.OpenWrite(streams[0], streams[1], streams[2], streams[3],
                       new ShapefileWriterOptions(ShapeType.PolyLine, DbfField.Create("ELEV", typeof(double)))))
            {
                for (var level = Math.Ceiling(min / interval) * interval; interval > 0 && level <= max; level += interval)
                {
                    // The crossing on the edge between two grid points, computed the same from both cells.
                    Coordinate Cross((int r, int c) p, (int r, int c) q)
                    {
                        if (p.CompareTo(q) > 0) (p, q) = (q, p);
                        var t = (level - Z(p.r, p.c)) / (Z(q.r, q.c) - Z(p.r, p.c));
                        return At(p.r + t * (q.r - p.r), p.c + t * (q.c - p.c));
                    }

                    var merger = new LineMerger();
                    for (var r = 0; r + 1 < h; r++)
                    for (var c = 0; c + 1 < w; c++)
                    {
                        var corners = new[] { (r, c), (r, c + 1), (r + 1, c + 1), (r + 1, c) };
                        if (corners.Any(p => double.IsNaN(Z(p.Item1, p.Item2)))) continue;
                        // Crossings on the top, right, bottom and left edges, in that order.
                        var crossings = Enumerable.Range(0, 4).Where(e => Z(corners[e].Item1, corners[e].Item2) >= level != Z(corners[(e + 1) % 4].Item1, corners[(e + 1) % 4].Item2) >= level)
                            .Select(e => Cross(corners[e], corners[(e + 1) % 4])).ToList();
                        if (crossings.Count == 4 && corners.Average(p => Z(p.Item1, p.Item2)) >= level != Z(r, c) >= level)
                        {
                            crossings.Add(crossings[0]);
                            crossings.RemoveAt(0);
                        }

                        for (var i = 0; i + 1 < crossings.Count; i += 2)
                        {
                            merger.Add(factory.CreateLineString(new[] { crossings[i], crossings[i + 1] }));
                        }
                    }

                    foreach (Geometry line in merger.GetMergedLineStrings())
                    {
                        writer.Geometry = factory.CreateMultiLineString(new[] { (LineString)line });
                        writer.Fields["ELEV"].Value = level;
                        writer.Write();
                    }
                }
            }

            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                var extensions = new[] { "shp", "shx", "dbf" };
                for (var i = 0; i < 3; i++)
                {
                    using var entry = archive.CreateEntry("contours." + extensions[i]).Open();
                    entry.Write(streams[i].ToArray());
                }
            }

            return zip.ToArray();
        }

        /// <summary>An 8-bit PNG's size, first channel and alpha (null without one), rows unfiltered.</summary>
        private static (int w, int h, byte[] grey, byte[] alpha) ReadPng(byte[] png)
        {
            var (w, h) = PngSize(png);
            var channels = png[25] switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => throw new InvalidDataException("Only 8-bit grey or colour PNGs are read.") };
            if (png[24] != 8) throw new InvalidDataException("Only 8-bit grey or colour PNGs are read.");
            var packed = new MemoryStream();
            for (var at = 8; at + 8 <= png.Length;)
            {
                var length = png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
                if (Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT") packed.Write(png, at + 8, length);
                at += 12 + length;
            }

            packed.Position = 0;
            var data = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionMode.Decompress)) z.CopyTo(data);
            var bytes = data.ToArray();
            int stride = w * channels, s = channels;
            var pixels = new byte[h * stride];
            for (var y = 0; y < h; y++)
            {
                var filter = bytes[y * (stride + 1)];
                for (var x = 0; x < stride; x++)
                {
                    int a = x >= s ? pixels[y * stride + x - s] : 0, b = y > 0 ? pixels[(y - 1) * stride + x] : 0;
                    int c = x >= s && y > 0 ? pixels[(y - 1) * stride + x - s] : 0, p = a + b - c;
                    var paeth = Math.Abs(p - a) <= Math.Abs(p - b) && Math.Abs(p - a) <= Math.Abs(p - c) ? a : Math.Abs(p - b) <= Math.Abs(p - c) ? b : c;
                    var raw = bytes[y * (stride + 1) + 1 + x];
                    pixels[y * stride + x] = (byte)(raw + filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => paeth, _ => 0 });
                }
            }

            var grey = Enumerable.Range(0, w * h).Select(i => pixels[i * channels]).ToArray();
            var alpha = channels % 2 == 0 ? Enumerable.Range(0, w * h).Select(i => pixels[i * channels + channels - 1]).ToArray() : null;
            return (w, h, grey, alpha);
        }

        // ---- zip and PNG ----

        private static byte[] FirstEntry(byte[] zip)
        {
            using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            var entry = archive.Entries.FirstOrDefault() ?? throw new InvalidDataException("The zip is empty.");
            using var stream = entry.Open();
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        private static byte[] ZipOf(string entryName, string text)
        {
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry(entryName).Open())
            {
                entry.Write(Encoding.UTF8.GetBytes(text));
            }

            return zip.ToArray();
        }

        /// <summary>Width and height from a PNG's header (1×1 for anything else).</summary>
        public static (int, int) PngSize(byte[] png)
        {
            int Int(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G' ? (Int(16), Int(20)) : (1, 1);
        }

        /// <summary>An 8-bit grey-scale PNG; grey(i) gives pixel i, row by row.</summary>
        public static byte[] Png(int width, int height, Func<int, byte> grey)
        {
            var raw = new MemoryStream();
            for (var y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++) raw.WriteByte(grey(y * width + x));
            }

            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void BigEndian(byte[] into, int at, int value)
        {
            into[at] = (byte)(value >> 24);
            into[at + 1] = (byte)(value >> 16);
            into[at + 2] = (byte)(value >> 8);
            into[at + 3] = (byte)value;
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var bytes = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var length = new byte[4];
            BigEndian(length, 0, data.Length);
            png.Write(length);
            png.Write(bytes);
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }

            var sum = new byte[4];
            BigEndian(sum, 0, (int)~crc);
            png.Write(sum);
        }
    }
}
