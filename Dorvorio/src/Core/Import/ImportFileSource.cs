/*
 * Picks files through platform-specific pickers, validates them by extension, and builds a
 * FeatureCollection in Data. Import subscribes to the BrowserBridge events and then opens the
 * picker for the requested type. The picker callback sets FileType and FileValidity and reports
 * through OnFileValidityUpdated, passing null when canceled. The caller then fills Data with
 * ParseData, ParseDataAsync, InitializeDefaultData or InitializeProductionFeatureData, depending
 * on the file type. Dispose removes the bridge handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.IO.utils;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.ProductionProfiles;
using Dorvorio.Shared.Models.Surfaces;
using GeoJSON.Net.Feature;
using Dorvorio.Shared.Models;
using UnityEngine;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Sentry;
using Sirenix.Utilities;

namespace Dorvorio.Core.Import
{
    public class ImportFileSource : IImportSource
    {
        private FeatureCollection _data;
        public FeatureCollection Data => _data;

        /// <summary>
        /// Found once in the constructor with FindObjectOfType; both Import and Dispose use it.
        /// </summary>
        private BrowserBridge _bridge;
        /// <summary>
        /// True only when a validation result exists and reports IsValid; it stays false before any
        /// file is picked.
        /// </summary>
        public bool DataValid => FileValidity?.IsValid ?? false;
        public ImportType ImportType => ImportType.File;
        public ImportFileType FileType { get; private set; }
        public FileImportValidity FileValidity { get; private set; }

        public ImportFileSource()
        {
            _bridge = UnityEngine.Object.FindObjectOfType<BrowserBridge>();
        }

        private int _numberOfFilesToLoad = 0;
        private int _numberOfFilesLoaded = 0;
        public Action<FileImportValidity> OnFileValidityUpdated;

        /// <summary>
        /// The bridge handlers are added on every call, and each Dispose call removes one
        /// subscription of each.
        /// </summary>
        public void Import(ImportFileType fileImportType)
        {
            // Resets both counters so the file count for a new pick starts from zero.
            _numberOfFilesLoaded = 0;
            _numberOfFilesToLoad = 0;
            
            // Add listener for number of files to load
            _bridge.OnGotNumberOfFiles += SetNumberOfFiles;

            _bridge.OnFileImported += GetShapeFileWeb;

            switch (fileImportType)
            {
                case ImportFileType.Surface:
                    PlatformSpecificCodeSwitcher.ImportSurface((x,extensions) =>  ValidateFile(x, extensions, fileImportType));
                    break;
                case ImportFileType.Attachment:
                    // Attachments allow several files and are offered the extensions in
                    // FileExtensionUtils.SupportedFileExtensions.
                    PlatformSpecificCodeSwitcher.ImportMultipleDocumentGeneric((x, extensions) => ValidateMultipleFiles(x, extensions, fileImportType), FileExtensionUtils.SupportedFileExtensions);
                    break;
                case ImportFileType.ProductionProfile:
                    // Production profiles are limited to xlsx and xlsm workbooks.
                    PlatformSpecificCodeSwitcher.ImportDocumentGeneric((x, extensions) => ValidateFile(x, extensions ,fileImportType), new string[]{"xlsx", "xlsm"});
                    break;
                default:
                    // Any other type uses the polygon picker and validates with fileType left at
                    // its default, Unknown.
                    PlatformSpecificCodeSwitcher.ImportPolygon((x, extensions) =>ValidateFile(x, extensions));
                    break;
            }
        }

        /// <summary>
        /// Parses only the first picked path and chooses the parser by file-name suffix. Data is
        /// left unchanged when the source is invalid or when no branch matches.
        /// </summary>
        public void ParseData(string datum, int utmZone)
        {
            if (!DataValid) {
                return;
            }

            // Path.GetFileName returns null only for a null path, so this guard covers a null
            // first entry.
            string fileName = Path.GetFileName(FileValidity.FilePath[0]);
            if (fileName == null)
            {
                return;
            }
            
            if (fileName.EndsWith(".shp")) {
                _data = ShapeParser.ParseFile(FileValidity.FilePath[0], datum, utmZone);
            }

            if (fileName.EndsWith(".json")) {
                _data = JsonParser.ParseFile(FileValidity.FilePath[0], datum, utmZone);
            }
            
            if (fileName.EndsWith(".geojson")) {
                _data = GeoJsonParser.ParseFile(FileValidity.FilePath[0], datum, utmZone);
            }
            
            if (fileName.EndsWith(".csv")) {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds one Document feature without geometry for each picked path, each with a new
        /// random ContentId and copies of the shared validity fields. Example: after
        /// DocumentValidity, two attachments give two features that both report NumberOfEntries 1.
        /// FileValidity must already be set.
        /// </summary>
        public void InitializeDefaultData()
        {
            var featureCollection = new FeatureCollection();
            foreach (var path in FileValidity.FilePath)
            {
                var fileName = Path.GetFileName(path);
                var properties = new Dictionary<string, object>
                {
                    { "Name", fileName },
                    { "ContentType", "Document" },
                    { "ContentId", Guid.NewGuid().ToString() },
                    { "DataType", DataType.File.ToString() },
                    { "Path", path },
                    { "NumberOfEntries", FileValidity.NumberOfEntries },
                    { "HasProjectFile", FileValidity.HasProjectFile },
                    { "IsValid", FileValidity.IsValid }
                };
                var feature = new Feature(null, properties);
                featureCollection.Features.Add(feature);
            }
            _data = featureCollection;
        }
        
        /// <summary>
        /// Creates one feature per profile, each with no geometry, IsSelected true and an empty
        /// DataType.
        /// </summary>
        public void InitializeProductionFeatureData(List<IProductionProfile> productionProfiles)
        {
            var featureCollection = new FeatureCollection();
            foreach (var productionProfile in productionProfiles)
            {
                var properties = new Dictionary<string, object>()
                {
                    {"Name", productionProfile.Name},
                    { "ContentId", productionProfile.ContentId.ToString()},
                    { "ContentType", ContentTypeConstants.ProductionProfile},
                    { "DataType", string.Empty},
                    { "IsSelected", true},
                };
                var feature = new Feature(null, properties);
                featureCollection.Features.Add(feature);
            }
            _data = featureCollection;
        }

        /// <summary>
        /// Needs FileValidity to be set; unlike ParseData it does not check DataValid first.
        /// </summary>
        public void ParseDataAsync(string datum, int utmZone, Domain depthUnit, Action<FeatureCollection, string> onComplete)
        {
            string fileName = Path.GetFileName(FileValidity.FilePath[0]);
            if (fileName == null)
            {
                return;
            }
            
            // Only surface suffixes are parsed. For any other name, onComplete is not invoked by
            // this method.
            if (fileName.EndsWith(".xyz") 
                || fileName.EndsWith(".dat")
                || fileName.EndsWith(".zmap")
                || fileName.EndsWith(".tiff")
                || fileName.EndsWith(".tif"))
            {
                SurfaceParser.ParseSurfaceFile(FileValidity.FilePath[0], datum, utmZone, depthUnit, (featureCollection, error) =>
                {
                    // Data is replaced before onComplete runs, so the callback and the Data
                    // property see the same collection.
                    _data = featureCollection;
                    onComplete?.Invoke(_data, error);
                });
            }
        }

        /// <summary>
        /// The bridge reports how many files the current pick contains, and GetShapeFileWeb
        /// compares its loaded count against that total.
        /// </summary>
        private void SetNumberOfFiles(int obj)
        {
            _numberOfFilesToLoad = obj;
        }
        
        private void GetShapeFileWeb(byte[] bytes, string fileName)
        {
            // Counted before the try block, so a file that fails in processing still counts toward
            // the total.
            _numberOfFilesLoaded++;

            try
            {

                byte[] dbfBytes = Array.Empty<byte>();
                byte[] prjBytes = Array.Empty<byte>();


                if (fileName.EndsWith(".dbf"))
                {
                    dbfBytes = bytes;
                }
                if (fileName.EndsWith(".prj"))
                {
                    prjBytes = bytes;
                }

                if (_numberOfFilesLoaded == _numberOfFilesToLoad)
                {
                    if (!dbfBytes.Any())
                        dbfBytes = null;

                    if (!prjBytes.Any())
                        prjBytes = null;

                    // Reset the number of files to load to make sure it is not set to larger than 0 if cancel pressed
                    Reset();
                }
            }
            catch(Exception ex)
            {
                PlatformSpecificCodeSwitcher.Log("Failed during ImportModal.GetShapeFileWeb with error " + ex.Message + ".", true);
            }
            finally
            {
                // The counters also reset here, so they return to zero on the last file even after
                // a logged exception.
                if (_numberOfFilesLoaded == _numberOfFilesToLoad)
                    Reset();
            }
        }

        /// <summary>
        /// An empty or whitespace path clears the type and validity. The callback fires in every
        /// case, and passes null whenever canceled is true, even if a path was validated.
        /// </summary>
        private void ValidateFile(bool canceled, string path, ImportFileType fileType = ImportFileType.Unknown)
        {
            if (path.IsNullOrWhitespace())
            {
                FileType = ImportFileType.Unknown;
                FileValidity = null;
            }
            else
            {
                ValidateFileByType(path, fileType);
            }

            OnFileValidityUpdated?.Invoke(canceled ? null : FileValidity);
        }
        
        /// <summary>
        /// A null or empty path array clears the type and validity; otherwise the caller's fileType
        /// is kept and every path is checked.
        /// </summary>
        private void ValidateMultipleFiles(bool canceled, string[] paths, ImportFileType fileType)
        {
            if (paths == null || paths.Length == 0)
            {
                FileType = ImportFileType.Unknown;
                FileValidity = null;
            }
            else
            {
                FileType = fileType;
                DocumentValidity(paths);
            }

            OnFileValidityUpdated?.Invoke(canceled ? null : FileValidity);
        }

        /// <summary>
        /// Starts invalid and becomes valid once any path exists with non-empty content. A read
        /// exception marks it invalid and stops the loop. Example: a 10-byte file followed by a
        /// missing one gives IsValid true.
        /// </summary>
        private FileImportValidity DocumentValidity(string[] paths)
        {
            // This assigns FileValidity as well as returning it, which is why the xlsx branch
            // below can ignore the return value.
            FileValidity = new FileImportValidity
            {
                FilePath = new List<string>(paths),
                IsValid = false,
                HasProjectFile = false,
                GeometryType = EGIS.ShapeFileLib.ShapeType.NullShape,
                IsUtmCoordinates = false,
                NumberOfEntries = 1,
                CoordinateSystemWKT = string.Empty
            };
            foreach (var path in FileValidity.FilePath)
            {
                try
                {
                    if (File.Exists(path) && File.ReadAllBytes(path).Length != 0)
                    {
                        FileValidity.IsValid = true;
                    }
                }
                catch (Exception)
                {
                    Debug.LogError("Failed to read file in " + path);
                    FileValidity.IsValid = false;
                    break;
                }
            }

            return FileValidity;
        }

        private void ValidateFileByType(string path, ImportFileType fileType)
        {
            // Path.GetExtension keeps the dot and the original case, and these case labels are
            // lower case, so a name like a.SHP reaches the default branch.
            var ext = Path.GetExtension(path);
            switch (ext)
            {
                case ".shp":
                    FileType = ImportFileType.ShapeFile;
                    FileValidity = ShapeParser.CheckValidity(path);
                    break;
                case ".geojson":
                    FileType = ImportFileType.GeoJson;
                    FileValidity = GeoJsonParser.CheckValidity(path);
                    break;
                case ".json":
                    FileType = ImportFileType.Json;
                    FileValidity = JsonParser.CheckValidity(path);
                    break;
                case ".xyz":
                case ".dat":
                case ".zmap":
                case ".tiff":
                case ".tif":
                    // Surface and spreadsheet files keep the caller's fileType rather than a type
                    // derived from the extension.
                    FileType = fileType;
                    FileValidity = SurfaceParser.CheckValidity(path);
                    break;
                case ".xlsx":
                case ".xlsm":
                    FileType = fileType;
                    DocumentValidity(new []{path});
                    break;
                default:
                    // An unlisted extension clears FileType and FileValidity.
                    string supportExtension = ext.TrimStart('.').ToLower();
                    // The extension is stripped of its dot and lowercased before the lookup, so
                    // .SHP is checked as shp.
                    if (Array.Exists(FileExtensionUtils.SupportedFileExtensions, ext => ext == supportExtension))
                    {
                        FileType = fileType;
                        FileValidity = DocumentValidity(new []{path});
                    }
                    else
                    {
                        FileType = ImportFileType.Unknown;
                        FileValidity = null;
                    }

                    break;
            }
        }

        private void Reset()
        {
            _numberOfFilesToLoad = 0;
            _numberOfFilesLoaded = 0;
        }
        
        /// <summary>
        /// Removes one subscription each of the two handlers that Import adds to the bridge.
        /// </summary>
        public void Dispose()
        {
            // Remove file import listeners
            _bridge.OnFileImported -= GetShapeFileWeb;
            _bridge.OnGotNumberOfFiles -= SetNumberOfFiles;
        }
    }
}
