/*
 * Builds a tab's content in code: a padded vertical layout named after the tab. Images for the
 * URLs are added first and their sprites are requested asynchronously, then one styled text row is
 * added per entry. Dispose releases the image requests and destroys the layout together with
 * everything under it.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views.Generic
{
    /// <summary>
    /// An info panel tab built in code: the images of the given URLs, then one "label: value" row
    /// per entry.
    /// </summary>
    public class GenericListTabView : ITabView
    {
        private readonly RectTransform _content;
        /// <summary>
        /// The requests are kept so that Dispose can release them.
        /// </summary>
        private readonly List<UrlSprite> _images = new List<UrlSprite>();

        public string Name { get; }

        public GenericListTabView(string name, IEnumerable<KeyValuePair<string, string>> rows, IEnumerable<string> imageUrls = null)
        {
            Name = name;
            _content = UiSetupProvider.NewVerticalLayout(name, null, null, new LayoutSettings(new RectOffset(4, 4, 4, 4), 2, true, false, true, false));

            // A null URL list means no images, and null or empty URLs are skipped.
            foreach (var url in imageUrls ?? new string[0])
            {
                if (string.IsNullOrEmpty(url)) continue;
                var image = UiSetupProvider.NewImageObject("Image", _content);
                image.preserveAspect = true;
                var urlSprite = new UrlSprite(url);
                // The sprite can arrive after the tab has been destroyed. A destroyed Unity object
                // tests false, so the callback checks the image before assigning.
                urlSprite.GetSprite(sprite => { if (image) image.sprite = sprite; }, Resolution.Medium);
                _images.Add(urlSprite);
            }

            foreach (var row in rows)
            {
                AddRow(_content, row.Key, row.Value);
            }
        }

        /// <summary>
        /// One text row; an empty label gives the value alone.
        /// </summary>
        public static TMP_Text AddRow(RectTransform parent, string label, string value)
        {
            var text = UiSetupProvider.NewTextObjectTMP(label, parent);
            // The result is TextMeshPro rich text. For example, ("Source", "Survey") gives
            // "<b>Source:</b> Survey", and ("", "Survey") gives "Survey". A null value prints as
            // nothing after the label.
            text.text = string.IsNullOrEmpty(label) ? value : $"<b>{label}:</b> {value}";
            text.StyleText();
            return text;
        }

        public RectTransform GetContent() => _content;

        public void Dispose()
        {
            foreach (var image in _images) image.Dispose();
            // The check skips the Destroy when the layout has already been destroyed.
            if (_content) Object.Destroy(_content.gameObject);
        }
    }
}
