/*
 * Opens file and folder pickers at the last-used folder, falling back to the Desktop when none is
 * saved. It hands image, document and data file picking and image saving to
 * PlatformSpecificCodeSwitcher. It also builds file paths and names that don't collide with
 * existing ones. The last-used folder lives in the local user settings loaded in Init, so Init
 * must run before the picker and path methods.
 */
using System;
using System.IO;
using System.Linq;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class UploadManager : AbstractManager
    {
        private string[] _filePaths;
        private string[] _onlyFileNamePaths;
        private const string DefaultFolder = "Clientdata";
        private const string DefaultUploadBlob = "Upload";
        public const Environment.SpecialFolder DefaultFilebrowserPath = Environment.SpecialFolder.Desktop;

        private ILocalUserSettings _settings;

        private static UploadManager _instance;

        public static UploadManager Instance => GetInstance(ref _instance);

        protected override void Init()
        {
            _filePaths = Array.Empty<string>();
            _settings = LocalApplicationSettings.LocalUserSettings;
        }

        public void OpenFolderInFileBrowser(Action<bool, string> onSelected)
        {
            string path = GetLastUsedPath();
            FileBrowser.OpenFolderPanel(title: "Open folder", initialPath: path, okText: "Select", onSelected: onSelected);
        }
        
        public void OpenSingleFileInFileBrowser(string[] fileExtensions, Action<bool, string> onSelected)
        {
            string path = GetLastUsedPath();
            FileBrowser.OpenFilePanel(title: "Open file", initialPath: path, extensions: fileExtensions, okText: "Import", onSelected: onSelected);
        }

        public void OpenMultipleFilesInFileBrowser(string[] fileExtensions, Action<bool, string[]> onSelected)
        {
            string path = GetLastUsedPath();
            FileBrowser.OpenMultipleFilesPanel(title: "Open files", initialPath: path, extensions: fileExtensions, okText: "Import", onSelected: onSelected);
        }

        public void SaveLastUsedPath(string path)
        {
            _settings.LastUsedFolder = path;
        }

        public string GetLastUsedPath()
        {
            // With no saved folder, pickers open at the current user's Desktop.
            return _settings.LastUsedFolder ?? Environment.GetFolderPath(DefaultFilebrowserPath);
        }


        #region Open File process

        public void FindImageToUpload(Action<bool, string> onDone)
        {
            PlatformSpecificCodeSwitcher.ImportImage(onDone);
        }
        
        public void FindFileToUpload(string[] supportedFileTypes, Action<bool, string> onDone)
        {
            PlatformSpecificCodeSwitcher.ImportDocument(supportedFileTypes, onDone);
        }
        
        public void FindFileToUploadGeneric(Action<bool, string> onDone, string[] allowedFileExtensions)
        {
            PlatformSpecificCodeSwitcher.ImportDocumentGeneric(onDone, allowedFileExtensions);
        }
        
        
        public void SaveImageToDisk(string fileName, string url)
        {
            PlatformSpecificCodeSwitcher.SaveFileFromUrlToDisk(new []{"png", "jpg"}, fileName, url);
        }

        public void FindCpiLogToUpload(Action<bool, string> onDone)
        {
            PlatformSpecificCodeSwitcher.ImportDataFile(onDone);
        }
        
        /// <summary>
        /// Adds "(n)" before the extension until no file exists at that path, for example "a.png",
        /// then "a(1).png", then "a(2).png". The suffix goes before the last extension of the file
        /// name, and a path with no extension gets the suffix at its end.
        /// </summary>
        public static string GetUniquePath(string preferredPath)
        {
            // Path.GetExtension returns "" for a path with no extension, so extensionIndex equals
            // the length and the suffix goes at the end.
            var extensionIndex = preferredPath.Length - Path.GetExtension(preferredPath).Length;
            var i = 1;
            string indexString = "";
            string FixedPath() => preferredPath.Substring(0, extensionIndex) + indexString + preferredPath.Substring(extensionIndex);
            // The first check uses the path with no suffix, so an unused preferred path is
            // returned unchanged.
            while (File.Exists(FixedPath()))
            {
                indexString = $"({i++})";
            }
            return FixedPath();
        }
        
        /// <summary>
        /// Compares only the part before the first dot, so "a.png" collides with an existing
        /// "a.txt". Example: "report.v2.pdf" with existing "report.pdf" gives "report (1).v2.pdf".
        /// Unlike GetUniquePath, a space goes before the counter.
        /// </summary>
        public static string GetUniqueName(string preferredName, string[] existingNames)
        {
            // With no existing names (per HasContent), the preferred name is returned as is.
            if (!existingNames.HasContent())
            {
                return preferredName;
            }
            
            int i = 1;

            var split = preferredName.Split(new[] { '.' }, 2);
            var fixedName = split.FirstOrDefault();
            
            while (existingNames.Select(n => n.Split('.').FirstOrDefault()).Contains(fixedName))
            {
                fixedName = $"{split.FirstOrDefault()} ({i++})";
            }

            // Everything after the first dot is kept as the extension, so no segments are dropped.
            return split.Length > 1 ? string.Join(".", fixedName, split.GetLast()) : fixedName;
        }
        
        #endregion
    }
}
