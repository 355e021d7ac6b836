/*
 * Lists the manager's tags as label and icon pairs, rebuilt on every OnTagsUpdate. _tags and
 * _pairs are rebuilt together so that a selected pair's index finds its tag, which is how both
 * picking and deleting work. The visibility dropdown maps option positions to a fixed array of
 * visibility types. The update subscription is removed when the panel is destroyed.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.TagsPanel
{
    /// <summary>
    /// Dockable panel to add, pick (as the active tag for tagging objects) and delete tags, each listed
    /// with the number of objects it tags, and to choose how tags affect what is shown on the map.
    /// </summary>
    public class TagsPanel : UiPanel
    {
        protected override string InitialPanelName => "Tags";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;

        private TagsPanelContent _content;
        /// <summary>
        /// _tags and _pairs are parallel: _pairs[i] is the list entry for _tags[i].
        /// </summary>
        private MapObjectTag[] _tags = new MapObjectTag[0];
        private IconLabelPair[] _pairs = new IconLabelPair[0];

        public override UiPanel InitPanel()
        {
            _content = Instantiate(UiManager.Instance.UiContainer.Panels.TagsPanelContentPrefab);
            InitUiPanel(_content.RectTr());

            var manager = TagsManager.Instance;
            _content.TagsInput.SetSelectionType(SelectionType.SingleAndNone);
            _content.TagsInput.OnSelectionChanged += selection =>
            {
                // No selection (as when the list is refreshed) keeps the active tag the tools widget shows.
                var index = Array.IndexOf(_pairs, selection.FirstOrDefault());
                if (index >= 0) manager.SetActiveTag(_tags[index]);
            };
            _content.AddTagButton.onClick.AddListener(AddTag);
            _content.DeleteTagButton.onClick.AddListener(() =>
            {
                // Delete acts on the current selection. With nothing selected, the index is -1 and
                // nothing is deleted.
                var index = Array.IndexOf(_pairs, _content.TagsInput.Selection.FirstOrDefault());
                if (index >= 0) manager.DeleteTag(_tags[index]);
            });

            // The order here must match the option labels below: option i sets visibilityTypes[i].
            // For example, "Hide tagged" at index 2 sets Hidden.
            var visibilityTypes = new[] { TagVisibilityControlType.None, TagVisibilityControlType.ExclusivelyVisible, TagVisibilityControlType.Hidden };
            _content.VisibilityDropdown.SetOptions(new[] { "Show all", "Show only tagged", "Hide tagged" });
            // A type missing from the array gives -1, which Math.Max turns into 0 ("Show all").
            // Setting the value without notify avoids sending it straight back to the manager.
            _content.VisibilityDropdown.SetValueWithoutNotify(Math.Max(0, Array.IndexOf(visibilityTypes, manager.VisibilityType.Value)));
            _content.VisibilityDropdown.onValueChanged.AddListener(i => manager.SetTagVisibility(visibilityTypes[i]));

            manager.OnTagsUpdate += RefreshTags;
            // The handler is removed on destroy so the manager does not refresh a destroyed panel.
            OnDestroying += () => manager.OnTagsUpdate -= RefreshTags;
            OnSetTheme += SetTheme;
            RefreshTags();
            // The theme is applied now as well as on later changes, so the first display is
            // styled.
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        private void AddTag()
        {
            // Whitespace is trimmed, and a blank name adds nothing. The input is cleared only
            // after the tag has been created.
            var name = _content.NewTagNameInput.text.Trim();
            if (name == string.Empty) return;
            // A new tag is created with yellow as its colour.
            TagsManager.Instance.NewTag(name, string.Empty, 0, Color.yellow);
            _content.NewTagNameInput.text = string.Empty;
        }

        private void RefreshTags()
        {
            _tags = TagsManager.Instance.Tags.ToArray();
            // Each label shows the tag name and the number of objects it tags. For example, a tag
            // "North" on 4 objects gives "North (4)".
            _pairs = _tags.Select(t => new IconLabelPair($"{t.Name} ({t.ReferencedTaggedMapObjects.Count()})", t.GetSpriteFromId())).ToArray();
            _content.TagsInput.SetLayout(_pairs);
        }

        private void SetTheme(IUiStyle style)
        {
            _content.TagsInput.SetTheme(style);
            _content.AddTagButton.StyleSelectable(style);
            _content.DeleteTagButton.StyleSelectable(style, DropdownStyle.Secondary);
        }
    }
}
