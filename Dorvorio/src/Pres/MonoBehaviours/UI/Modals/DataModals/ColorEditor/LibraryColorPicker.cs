/*
 * Shows the colours of one library section as clickable swatches, with the section chosen from a
 * dropdown filled with the colour manager's section names. Each Init refreshes the sections and
 * shows the first one, but attaches the dropdown listener only once. Swatches are pooled and
 * rewired whenever the section changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    /// <summary>
    /// The colour library to pick from: a section dropdown and one swatch per colour of the chosen
    /// section. A click on a swatch reports that colour's id.
    /// </summary>
    public class LibraryColorPicker : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown _sectionDropdown;
        [SerializeField] private RectTransform _swatchContainer;
        [SerializeField] private Button _swatchPrefab;

        public Action<Guid> ColorPicked;

        private readonly List<Button> _swatches = new List<Button>();
        private string[] _sections = new string[0];
        private bool _inited;

        public void Init()
        {
            if (!_inited)
            {
                _inited = true;
                _sectionDropdown.onValueChanged.AddListener(ShowSection);
            }

            _sections = Singleton<ColorManager>.Instance.ColorRgbSections.ToArray();
            _sectionDropdown.SetOptions(_sections);
            ShowSection(0);
        }

        private void ShowSection(int index)
        {
            // Sections match case-insensitively. An index outside the list, such as 0 when there
            // are no sections, shows no swatches.
            var colors = index >= 0 && index < _sections.Length
                ? Singleton<ColorManager>.Instance.PresetRGBColor.Where(c => string.Equals(c.Type, _sections[index], StringComparison.OrdinalIgnoreCase)).ToArray()
                : new Models.Colors.ColorRGB[0];

            for (var i = 0; i < colors.Length; i++)
            {
                if (i == _swatches.Count) _swatches.Add(Instantiate(_swatchPrefab, _swatchContainer));
                var swatch = _swatches[i];
                // Copied into a local so each click reports its own colour rather than a value
                // shared across the loop.
                var contentId = colors[i].ContentId;
                swatch.gameObject.SetActive(true);
                swatch.image.color = colors[i].Color.ToUnityColor();
                // Old listeners are removed so that a reused swatch reports only its current
                // colour.
                swatch.onClick.RemoveAllListeners();
                swatch.onClick.AddListener(() => ColorPicked?.Invoke(contentId));
            }
            for (var i = colors.Length; i < _swatches.Count; i++)
                _swatches[i].gameObject.SetActive(false);
        }
    }
}
