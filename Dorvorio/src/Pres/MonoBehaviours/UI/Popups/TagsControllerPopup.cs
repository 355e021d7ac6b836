/*
 * Lists every tag the tags manager knows as a selectable list and keeps the object's tags equal to
 * the selection. SetMapObject takes a snapshot of the tags, pairs each tag with a list entry at
 * the same index, and preselects the tags the object already has. ApplySelection runs on every
 * selection change. It compares each tag's selection with the object's current tags and tags or
 * untags only where the two differ.
 */
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    /// <summary>
    /// The tags of the tags manager for one map object; selecting a tag tags the object with it,
    /// deselecting untags it.
    /// </summary>
    public class TagsControllerPopup : PopupPanel
    {
        [SerializeField] private TMP_Text _header;
        [SerializeField] private Components.ListSelectionInput.ListSelectionInput _tagsInput;

        private MapObject _mapObject;
        private MapObjectTag[] _tags = new MapObjectTag[0];
        /// <summary>
        /// Parallel to _tags: _pairs[i] is the list entry for _tags[i], and ApplySelection relies
        /// on this index match.
        /// </summary>
        private IconLabelPair[] _pairs = new IconLabelPair[0];
        private bool _baseInited;

        private void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            // The selection handler is added only once, because the popup can be reopened for
            // other objects.
            _tagsInput.OnSelectionChanged += _ => ApplySelection();
        }

        public void SetMapObject(MapObject mapObject)
        {
            InitBase();
            _mapObject = mapObject;
            _header.text = $"Tags of {mapObject.NameRef}";

            var manager = TagsManager.Instance;
            // A snapshot: tags added to the manager after this call aren't listed until
            // SetMapObject runs again.
            _tags = manager.Tags.ToArray();
            _pairs = _tags.Select(t => new IconLabelPair(t.Name, t.GetSpriteFromId())).ToArray();
            _tagsInput.SetLayout(_pairs);
            var tagged = manager.GetTags(mapObject).ToArray();
            // Selects entries by their index into _tags, since the pairs were built in the same
            // order.
            _tagsInput.SetSelected(_pairs.Where((_, i) => tagged.Contains(_tags[i])));
        }

        private void ApplySelection()
        {
            var manager = TagsManager.Instance;
            // Reads the object's current tags every time, so only the differences are sent; for
            // example, tags {A} with selection {A, B} tags B only.
            var tagged = manager.GetTags(_mapObject).ToArray();
            for (var i = 0; i < _tags.Length; i++)
            {
                var tag = _tags[i];
                var selected = _tagsInput.IsSelected(_pairs[i]);
                if (selected && !tagged.Contains(tag)) manager.TagMapObject(tag, _mapObject);
                if (!selected && tagged.Contains(tag)) manager.UnTagMapObject(tag, _mapObject);
            }
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _header.StyleText(TextType.Header3);
            _tagsInput.SetTheme(style);
        }
    }
}
