/*
 * Keeps a pool of file buttons under the drawer's content and fills it from the list given to
 * InitFiles. The pool grows to the largest list seen, and extra buttons are hidden. Each shown
 * button gets the file's name and a click that opens the file's Url. InitBase must run first,
 * since InitFiles places and counts through the drawer.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.Media;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// Lists the documents or data files attached to a map object in its section, one button per
    /// file that opens it.
    /// </summary>
    public class AttachmentsFilesLayout : MonoBehaviour
    {
        [SerializeField] private Button _fileItemPrefab;

        private readonly List<Button> _items = new List<Button>();
        private DocumentReferenceFull[] _files = new DocumentReferenceFull[0];
        private AttachmentSectionDrawer _drawer;

        /// <summary>
        /// Built from the list last passed to InitFiles.
        /// </summary>
        public string[] ExistingFileNames => _files.Select(f => f.Name).ToArray();

        public void InitBase(AttachmentSectionDrawer drawer)
        {
            _drawer = drawer;
        }

        /// <summary>
        /// Empties the list until the object's files arrive through InitFiles.
        /// </summary>
        public void InitMapObject(MapObject mapObject)
        {
            InitFiles(new DocumentReferenceFull[0]);
        }

        public void InitFiles(DocumentReferenceFull[] files)
        {
            _files = files ?? new DocumentReferenceFull[0];
            // Only grows; surplus buttons are kept for later lists.
            while (_items.Count < _files.Length)
                _items.Add(Instantiate(_fileItemPrefab, _drawer.Content));

            for (var i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                item.gameObject.SetActive(i < _files.Length);
                // Listeners are cleared on every button so a reused button can't open the file it
                // showed before.
                item.onClick.RemoveAllListeners();
                if (i >= _files.Length) continue;

                // A fresh local per iteration, so each click lambda captures its own file.
                var file = _files[i];
                item.GetComponentInChildren<TMP_Text>(true).text = file.Name;
                item.onClick.AddListener(() => PlatformSpecificCodeSwitcher.OpenUrl(file.Url));
            }

            _drawer.FileCount = _files.Length;
            // Arrival of the list also ends the drawer's uploading state.
            _drawer.SetIsUploading(false);
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var item in _items)
            {
                item.StyleButton(style, SelectableStyle.Icon);
                item.GetComponentInChildren<TMP_Text>(true).StyleText();
            }
        }
    }
}
