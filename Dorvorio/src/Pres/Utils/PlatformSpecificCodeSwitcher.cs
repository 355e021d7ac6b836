/*
 * Routes every file pick, save and link open through UploadManager's browser dialogs and Unity's
 * Application calls. Picks and saves store the chosen folder with SaveLastUsedPath before the
 * caller's callback runs. Callers always get the cancelled flag first and the path or paths
 * second. Saves ask for a folder first and join it with the file name; the write or download
 * happens only after that answer.
 */
using System;
using System.IO;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// The platform's way of picking, saving and opening files and links. On the desktop players
    /// files are picked in the file browser; saving asks for a folder and writes the file there.
    /// </summary>
    public static class PlatformSpecificCodeSwitcher
    {
        /// <summary>
        /// Extensions carry no leading dot. SaveFileFromUrlToDisk adds the dot when it appends one.
        /// </summary>
        private static readonly string[] ImageExtensions = {"png", "jpg", "jpeg"};
        private static readonly string[] PolygonExtensions = {"shp", "json", "geojson"};
        private static readonly string[] SurfaceExtensions = {"xyz", "dat", "zmap", "tif", "tiff"};
        private static readonly string[] DataFileExtensions = {"csv", "las"};
        private static readonly string[] ExcelExtensions = {"xlsx", "xlsm"};

        public static void ImportImage(Action<bool, string> onDone) => PickFile(ImageExtensions, onDone);
        /// <summary>
        /// These two differ only in argument order, and both pass the caller's extensions through
        /// unchanged.
        /// </summary>
        public static void ImportDocument(string[] supportedFileTypes, Action<bool, string> onDone) => PickFile(supportedFileTypes, onDone);
        public static void ImportDocumentGeneric(Action<bool, string> onDone, string[] allowedFileExtensions) => PickFile(allowedFileExtensions, onDone);
        public static void ImportPolygon(Action<bool, string> onDone) => PickFile(PolygonExtensions, onDone);
        public static void ImportSurface(Action<bool, string> onDone) => PickFile(SurfaceExtensions, onDone);
        public static void ImportDataFile(Action<bool, string> onDone) => PickFile(DataFileExtensions, onDone);
        public static void ImportExcelFile(Action<bool, string> onDone) => PickFile(ExcelExtensions, onDone);

        public static void ImportMultipleDocumentGeneric(Action<bool, string[]> onDone, string[] allowedFileExtensions)
        {
            UploadManager.Instance.OpenMultipleFilesInFileBrowser(allowedFileExtensions, (cancelled, paths) =>
            {
                // Only the first file's folder is stored, and only when the pick was not cancelled
                // and returned at least one path. The callback still runs on cancel.
                if (!cancelled && paths.Length > 0) UploadManager.Instance.SaveLastUsedPath(Path.GetDirectoryName(paths[0]));
                onDone?.Invoke(cancelled, paths);
            });
        }

        private static void PickFile(string[] extensions, Action<bool, string> onDone)
        {
            UploadManager.Instance.OpenSingleFileInFileBrowser(extensions, (cancelled, path) =>
            {
                if (!cancelled) UploadManager.Instance.SaveLastUsedPath(Path.GetDirectoryName(path));
                onDone?.Invoke(cancelled, path);
            });
        }

        /// <summary>
        /// Answers with the path to write the workbook to, in a folder the user picks; ".xlsx" is
        /// added to a name without an extension.
        /// </summary>
        public static void ExportExcelFile(string defaultFileName, Action<bool, string> onDone)
        {
            // For example, "wells" becomes "wells.xlsx", while "wells.csv" is kept as it is,
            // because any extension counts.
            var fileName = Path.HasExtension(defaultFileName) ? defaultFileName : defaultFileName + ".xlsx";
            PickSavePath(fileName, onDone);
        }

        public static void SaveJsonFileToDisk(string fileName, object json)
        {
            PickSavePath(fileName, (cancelled, path) =>
            {
                if (cancelled) return;
                // A string is taken as ready JSON and written as it is; any other object is
                // serialised with indentation. Passing a string that is already serialised
                // therefore avoids encoding it twice.
                File.WriteAllText(path, json as string ?? JsonConvert.SerializeObject(json, Formatting.Indented));
                Log($"Saved {path}", false);
            });
        }

        /// <summary>
        /// Downloads the file and writes it in a folder the user picks; the name gets the first
        /// extension when it has none.
        /// </summary>
        public static void SaveFileFromUrlToDisk(string[] extensions, string fileName, string url)
        {
            // For example, "report" with the extensions {"pdf"} becomes "report.pdf". With an
            // empty list the name is left unchanged.
            if (!Path.HasExtension(fileName) && extensions.Length > 0) fileName += "." + extensions[0];
            PickSavePath(fileName, (cancelled, path) =>
            {
                if (cancelled) return;
                // The request is sent only after a folder is picked, and the file is written from
                // its response callback. A failed or missing response is logged as an error and
                // nothing is written.
                new HTTPRequest(new Uri(url), (req, res) =>
                {
                    if (res.IsNonNullAndSuccess())
                    {
                        File.WriteAllBytes(path, res.Data);
                        Log($"Saved {path}", false);
                    }
                    else
                    {
                        Log($"Failed downloading {url}. " + res.FormatMessage());
                    }
                }).Send();
            });
        }

        private static void PickSavePath(string fileName, Action<bool, string> onDone)
        {
            UploadManager.Instance.OpenFolderInFileBrowser((cancelled, folder) =>
            {
                if (!cancelled) UploadManager.Instance.SaveLastUsedPath(folder);
                // On cancel the path is null, so callers must test the flag before using it.
                onDone?.Invoke(cancelled, cancelled ? null : Path.Combine(folder, fileName));
            });
        }

        public static void OpenUrl(string url) => Application.OpenURL(url);

        public static void QuitApplication() => Application.Quit();

        /// <summary>
        /// Messages are logged as errors unless isError is false, as the save methods pass.
        /// </summary>
        public static void Log(string message, bool isError = true)
        {
            if (isError) Debug.LogError(message);
            else Debug.Log(message);
        }
    }
}
