using System;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Scene object the hosting web page talks to in the browser build: the page's file picker
    /// reports through it how many files were chosen, then hands each file over. Desktop builds
    /// pick files themselves and never hear from it.
    /// </summary>
    public class BrowserBridge : MonoBehaviour
    {
        public Action<int> OnGotNumberOfFiles;
        public Action<byte[], string> OnFileImported;

        /// <summary>Called by the page with the number of files the user picked.</summary>
        public void GotNumberOfFiles(string count)
        {
            if (int.TryParse(count, out var number))
                OnGotNumberOfFiles?.Invoke(number);
        }

        /// <summary>Called by the page with one file, as "name|base64 content".</summary>
        public void FileImported(string nameAndContent)
        {
            var separator = nameAndContent.IndexOf('|');
            if (separator < 0)
                return;

            var fileName = nameAndContent.Substring(0, separator);
            var content = Convert.FromBase64String(nameAndContent.Substring(separator + 1));
            OnFileImported?.Invoke(content, fileName);
        }
    }
}
