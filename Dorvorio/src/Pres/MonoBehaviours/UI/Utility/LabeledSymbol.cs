using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// One row of a label list: an icon or colour swatch with a label, optionally followed by
    /// content text, or a separator line. A group row shows nothing itself and lays its items out
    /// as indented rows right after it, taken from the pool given in BaseInit and added to its
    /// active list, so they are returned along with the top rows.
    /// </summary>
    public class LabeledSymbol : MonoBehaviour
    {
        public enum FitWidthSetting
        {
            FitParent
        }

        private const float IndentWidth = 8f;
        private const float SymbolWidth = 16f;

        [SerializeField] private Image _symbol;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private TMP_Text _content;
        [SerializeField] private Image _separator;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        public LabelPairType Type { get; private set; }

        private Pool<LabeledSymbol> _pool;
        private List<LabeledSymbol> _activeItems;
        private int _indentLevel;

        public LabeledSymbol BaseInit(FitWidthSetting fitWidth, Pool<LabeledSymbol> pool, List<LabeledSymbol> activeItems)
        {
            _pool = pool;
            _activeItems = activeItems;
            RectTr.anchorMin = new Vector2(0f, RectTr.anchorMin.y);
            RectTr.anchorMax = new Vector2(1f, RectTr.anchorMax.y);
            RectTr.sizeDelta = new Vector2(0f, RectTr.sizeDelta.y);
            return this;
        }

        /// <summary>
        /// maxRows caps the rows a group lays out, counting from this row.
        /// </summary>
        public LabeledSymbol Init(ILabelPair labelPair, int? maxRows = null)
        {
            Type = labelPair.Type;
            name = labelPair.Label;
            var labelElement = labelPair is LabelContentPair contentPair ? contentPair.LabelElement : labelPair;

            _separator.gameObject.SetActive(Type == LabelPairType.Separator);
            _label.gameObject.SetActive(Type != LabelPairType.Separator && Type != LabelPairType.Group);
            _content.gameObject.SetActive(Type == LabelPairType.Content);
            _label.text = labelPair.Label;
            _content.text = labelPair is LabelContentPair withContent ? withContent.Content : string.Empty;

            switch (labelElement)
            {
                case IconLabelPair iconPair:
                    _symbol.sprite = iconPair.Icon;
                    _symbol.gameObject.SetActive(iconPair.Icon != null);
                    break;
                case ColorLabelPair colorPair:
                    _symbol.sprite = null;
                    _symbol.color = colorPair.Color;
                    _symbol.gameObject.SetActive(true);
                    break;
                default:
                    _symbol.gameObject.SetActive(false);
                    break;
            }

            var indent = _indentLevel * IndentWidth;
            _label.margin = new Vector4(indent + (_symbol.gameObject.activeSelf ? SymbolWidth + 4f : 0f), 0f, 0f, 0f);
            _symbol.rectTransform.anchoredPosition = new Vector2(indent, _symbol.rectTransform.anchoredPosition.y);

            if (labelPair is LabelGroup group && _pool != null)
                InitGroupItems(group, maxRows);
            return this;
        }

        private void InitGroupItems(LabelGroup group, int? maxRows)
        {
            var siblingIndex = RectTr.GetSiblingIndex();
            var rows = 0;
            foreach (var item in group.Items)
            {
                if (maxRows.HasValue && rows >= maxRows.Value) break;
                var row = _pool.Get();
                row._indentLevel = _indentLevel + 1;
                row.RectTr.SetParent(RectTr.parent, false);
                row.Init(item, maxRows - rows);
                row.RectTr.SetSiblingIndex(++siblingIndex);
                row.gameObject.SetActive(true);
                _activeItems?.Add(row);
                rows += item is LabelGroup inner ? inner.Items.Length : 1;
            }
        }

        public void SetTheme(IUiStyle style)
        {
            _label.StyleText(TextType.Regular);
            _content.StyleText(TextType.Regular);
            // A swatch has no sprite and keeps its own colour.
            if (_symbol.sprite != null) _symbol.color = style.IconColor;
            _separator.color = style.IconColor.Alpha(0.5f);
        }

        private void OnDisable() => _indentLevel = 0;
    }
}
