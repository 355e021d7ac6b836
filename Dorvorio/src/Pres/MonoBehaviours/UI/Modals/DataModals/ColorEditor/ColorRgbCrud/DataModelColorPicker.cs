using System;
using System.Linq;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorRgbCrud
{
    /// <summary>
    /// Colour picker for the attribute values selected in the colour editor: a free picker, the
    /// colour library, and (in the footer, for one or no value) a button giving random colours.
    /// Each pick is reported with the value it was made for. It stays open while the user clicks
    /// in its target lists, so values can be added to the selection.
    /// </summary>
    public class DataModelColorPicker : PopupPanel
    {
        public enum SelectionType
        {
            Single,
            Multiple
        }

        [SerializeField] private TMP_Text _valueLabel;
        [SerializeField] private TMP_Text _attributeLabel;
        [SerializeField] private ColorPicker _colorPicker;
        [SerializeField] private LibraryColorPicker _libraryColorPicker;
        [SerializeField] private RectTransform _footer;
        [SerializeField] private Button _randomButton;

        public SelectionType ColorSelectionType { get; set; }
        public Action<string, Color> OnColorSelected;
        public Action<string, Guid> OnLibraryColorSelected;
        public Action<bool> OnRandomButtonClicked;

        private RectTransform[] _targets = new RectTransform[0];
        private string _attributeValue = string.Empty;
        private bool _baseInited;

        public void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;

            _colorPicker.onValueChanged.AddListener(color => OnColorSelected?.Invoke(_attributeValue, color));
            _libraryColorPicker.Init();
            _libraryColorPicker.ColorPicked += id => OnLibraryColorSelected?.Invoke(_attributeValue, id);
            _randomButton.onClick.AddListener(() => OnRandomButtonClicked?.Invoke(true));
        }

        /// <summary>
        /// Shows the value and attribute being coloured, and the colour to start from, without
        /// reporting it as a pick.
        /// </summary>
        public void InitializeComponent(string attributeValue, string attributeName, Color color)
        {
            InitBase();
            _attributeValue = attributeValue;
            _valueLabel.text = attributeValue;
            _attributeLabel.text = attributeName;

            var listeners = _colorPicker.onValueChanged;
            _colorPicker.onValueChanged = new ColorChangedEvent();
            _colorPicker.CurrentColor = color;
            _colorPicker.onValueChanged = listeners;
        }

        public void ToggleFooterButton(bool visible) => _footer.gameObject.SetActive(visible);

        /// <summary>
        /// The lists whose items the picker colours; clicks in them do not close it.
        /// </summary>
        public void TargetMultiple(RectTransform[] targets) => _targets = targets ?? new RectTransform[0];

        protected override bool CanHidePanelOverride() =>
            base.CanHidePanelOverride() && !_targets.Any(t => t != null && t.gameObject.activeInHierarchy && t.Intersects(InputHandler.MousePosition));

        protected override void SetThemeInherited(IUiStyle style)
        {
            _valueLabel.StyleText(TextType.Header3);
            _attributeLabel.StyleText(TextType.SmallLabel);
            _colorPicker.StyleColorPicker(style);
            _randomButton.StyleButton(style);
        }
    }
}
