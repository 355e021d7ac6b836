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
    }
}
