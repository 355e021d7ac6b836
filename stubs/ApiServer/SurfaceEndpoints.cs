// The backend stand-in: create-or-update of prospects, application areas and surfaces, which makes
// the derived data the client reads back (DrawingData.json, the FilterData, InfoPanelData and
// "<type>Raw" items that refer to the content, RawData.json and, for surfaces,
// SurfaceMetadataRaw.json), and the surface conversions.
// The conversions that need GDAL get plain stand-in answers in the zip form the client reads:
// hillshades are flat grey PNGs of the input's size, the Mercator step hands the height map back
// unchanged, and contours are an empty contour shapefile (raw contours: none). Only the raw XYZ to
// PNG step is done for real (a grey-scale height map of the grid and its extent).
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
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public static class SurfaceEndpoints
    {
        private const string C = Abp.Prefix + "Content/";

        public static void Map(WebApplication app, Store store)
        {
            app.Api(store, "POST", C + "CreateOrUpdateProspect", async (ctx, me) =>
            {
                var feature = await UploadedFeature(ctx, false);
                return Abp.Ok(Derive(store, me, feature, "Prospect", "Prospect", ctx, props => new JObject
                {
                    ["Type"] = props["Type"] ?? props["ProspectType"], ["Play"] = props["Play"]
                }));
            });

            app.Api(store, "POST", C + "CreateOrUpdateApplicationArea", async (ctx, me) =>
            {
                var feature = await UploadedFeature(ctx, false);
                var props = (JObject)feature["properties"];
                props["Operator"] ??= props["OperatorApplicantName"] ?? props["OperatorName"];
                return Abp.Ok(Derive(store, me, feature, "ApplicationArea", "ApplicationArea", ctx, p => new JObject
                {
                    ["ApplicationYear"] = p["ApplicationYear"], ["Operator"] = p["Operator"]
                }));
            });

            // The whole surface feature is its drawing data (the map reads UtmPosition, Domain,
            // GeodeticDatum and SurfaceCoordinateUtilities from it); its images go to the metadata file.
            app.Api(store, "POST", C + "CreateOrUpdateSurface", async (ctx, me) =>
            {
                var feature = await UploadedFeature(ctx, true);
                var drawing = Derive(store, me, feature, "Surface", "Surface", ctx, props => (JObject)props.DeepClone());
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

            app.Api(store, "POST", C + "ConvertSurfacePngToContoursZip", (ctx, me) => Task.FromResult(Abp.Ok(Convert.ToBase64String(EmptyContours()))));
            app.Api(store, "POST", C + "ConvertSurfaceRawToContoursZip", (ctx, me) => Task.FromResult(Abp.Ok(null)));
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

        /// <summary>
        /// Stores the feature as the content's RawData.json, makes its DrawingData.json (base
        /// properties plus extra(properties), with a bbox) and the FilterData, InfoPanelData and
        /// "&lt;type&gt;Raw" items that refer to it (reused on update). Returns the drawing data.
        /// </summary>
        private static JObject Derive(Store store, User me, JObject feature, string contentType, string dataType, HttpContext ctx,
            Func<JObject, JObject> extra)
        {
            var props = (JObject)feature["properties"];
            var id = Guid.TryParse((string)props["ContentId"], out var g) && g != Guid.Empty ? g : Guid.NewGuid();
            var name = (string)props["Name"] ?? "";
            var tag = Abp.Query(ctx, "tag");
            var source = Abp.Query(ctx, "source");
            props["ContentId"] = id.ToString();
            props["ContentType"] ??= contentType;
            var record = store.GetContent(id);
            if (record != null && !store.Visible(record, me))
            {
                throw new FormatException("The content belongs to someone else.");
            }

            store.EnsureContent(id, contentType, me);
            store.PutFile(id, "RawData.json", Encoding.UTF8.GetBytes(feature.ToString(Formatting.None)));

            var drawingProps = new JObject { ["ContentType"] = contentType, ["ContentId"] = id.ToString(), ["Name"] = name, ["DataType"] = dataType };
            drawingProps.Merge(extra(props));
            drawingProps["DataType"] = dataType;
            var drawing = new JObject { ["type"] = "Feature", ["geometry"] = feature["geometry"], ["properties"] = drawingProps, ["bbox"] = Bbox(feature["geometry"]) };
            store.PutCosmos(id, "DrawingData.json", drawing);

            var reference = new JObject
            {
                ["ReferenceContentId"] = id.ToString(), ["ReferenceContentType"] = contentType, ["ReferenceDataType"] = dataType,
                ["ReferenceContentName"] = name, ["Tag"] = tag, ["DataSource"] = source
            };
            var filter = (JObject)reference.DeepClone();
            filter["FilterValues"] = Plain(props);
            PutDerived(store, me, id, "FilterData", "FilterData.json", filter);

            var info = (JObject)reference.DeepClone();
            info["TabsViewModel"] = new JObject { ["Name"] = name, ["DataType"] = dataType, ["TabsViewModel"] = InfoTabs(props) };
            PutDerived(store, me, id, "InfoPanelData", "InfoPanelData.json", info);

            var raw = (JObject)props.DeepClone();
            raw.Merge(reference);
            raw["Geometry"] = feature["geometry"];
            raw["CountryCode"] = Abp.Query(ctx, "countryCode");
            PutDerived(store, me, id, contentType + "Raw", "RawData.json", raw);
            return drawing;
        }

        private static void PutDerived(Store store, User me, Guid referenceId, string contentType, string fileName, JObject document)
        {
            var existing = store.CosmosItems(me, c => c.ContentType == contentType && (string)c.Document["ReferenceContentId"] == referenceId.ToString())
                .FirstOrDefault();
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
            return xs.Count == 0 ? null : new JArray(xs.Min(), ys.Min(), xs.Max(), ys.Max());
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

        /// <summary>A contour shapefile with its ELEV field and no contours.</summary>
        private static byte[] EmptyContours()
        {
            var streams = new[] { new MemoryStream(), new MemoryStream(), new MemoryStream(), new MemoryStream() };
            using (Shapefile.OpenWrite(streams[0], streams[1], streams[2], streams[3],
                       new ShapefileWriterOptions(ShapeType.PolyLine, DbfField.Create("ELEV", typeof(double)))))
            {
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
