/*
 * Shows one imported attribute name with a preview of its values and a dropdown for choosing which
 * available key it maps to. Init resets listeners, fills the labels and dropdown, selects the
 * first key and applies the current theme. After that, each dropdown change raises OnValueMapped
 * with the imported key paired with the chosen key.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class AttributeMapItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _nameLabel;
        [SerializeField] private TextMeshProUGUI _valueLabel; // sample of value(s) 
        [SerializeField] private TMP_Dropdown _mapDropdown;
        [SerializeField] private Image _mapArrow;

        private string _importedKey;
        private string[] _availableKeys;
        public Action<KeyValuePair<string, string>> OnValueMapped;
        public KeyValuePair<string, string> MappedAttribute => new KeyValuePair<string, string>(_importedKey, ToKey);

        /// <summary>
        /// Indexes availableKeys by the dropdown position, so it relies on the options being
        /// exactly those keys in order. With an empty array the lookup throws.
        /// </summary>
        public string ToKey => _availableKeys[_mapDropdown.value];

        public AttributeMapItem Init(string importedKey, string valuesPreview, string[] availableKeys)
        {
            // Drops listeners from an earlier Init so a reused item raises OnValueMapped once per
            // change.
            Clear();

            _importedKey = importedKey;
            _availableKeys = availableKeys;
            _nameLabel.text = importedKey + ":";
            _valueLabel.text = valuesPreview;

            _mapDropdown.SetOptions(availableKeys);
            // Set before the listener is added, so this initial selection raises no OnValueMapped.
            _mapDropdown.value = 0;
            _mapDropdown.onValueChanged.AddListener(delegate
            {
                OnValueMapped?.Invoke(MappedAttribute);
            });

            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _nameLabel.StyleText(TextType.Regular);
            _valueLabel.StyleText(TextType.Regular);
            _valueLabel.color = _valueLabel.color.Alpha(0.5f);
            _mapDropdown.StyleDropdown(style);
            _mapArrow.color = style.IconColor;
        }

        public void Clear()
        {
            _mapDropdown.onValueChanged.RemoveAllListeners();
        }
    }
}
