/*
 * Lays out a table of strings as pooled TMP_Text cells placed on row background images in
 * alternating colours, and sizes itself to fit the content. InitBase creates the pools once and
 * keeps one cell as a text-width reference. InitTable returns the previous cells and backgrounds
 * to their pools, measures column widths, then places rows top to bottom and cells left to right,
 * using margins and spacing from TableData. The computed size is stored in _forceSize and
 * reapplied whenever the RectTransform dimensions change. Enabling the component nudges the height
 * for one frame.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Styling;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using SLS.Widgets.Table;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    public class TableRenderer : MonoBehaviour
    {
        /// <summary>
        /// Keys into _tableIcons, which is refilled from the style on each SetTheme.
        /// </summary>
        private readonly string _upIconId = "up";
        private readonly string _downIconId = "down";

        [Header("Prefabs")]
        [SerializeField] private TMP_Text _cellPrefab;
        
        private readonly Dictionary<string, Sprite> _tableIcons = new Dictionary<string, Sprite>();
        private readonly List<float> _valueCache = new List<float>();

        private RectTransform _rectTr;

        private string[] _renderedHeaders;
        private string[][] _renderedRows;

        private Pool<TMP_Text> _cellPool;
        private Pool<Image> _rowBackgroundPool;

        private TMP_Text _textComponentReference; // Used to measure text width

        private readonly List<TMP_Text> _activeCells = new List<TMP_Text>();
        private readonly List<Image> _activeRowBackgrounds = new List<Image>();
        
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        // Hack to force rebuild when proper size computed (ONLY computed after function call...)
        private Vector2? _forceSize;

        private bool _baseInited;
        
        private void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            // Cells are instantiated under this RectTransform. The return action only deactivates
            // them, and InitTable reactivates each cell it takes.
            _cellPool = new Pool<TMP_Text>(
                () =>
                {
                    var cell  = Instantiate(_cellPrefab, RectTr);
                    cell.StyleText(TextType.Regular);
                    return cell;
                }, 
                _ => { },
                i => i.gameObject.SetActive(false));
            // Taken and returned at once; only the instance is kept, as the reference passed to
            // TextSizeMeasurer.
            _textComponentReference = _cellPool.Get();
            _cellPool.Return(_textComponentReference);

            // Setup bg pool
            _rowBackgroundPool = new Pool<Image>(
                () => UiSetupProvider.NewImageObject("row_bg", RectTr, default),
                _ =>  { },
                i => i.gameObject.SetActive(false));
        }

        public void InitTable(TableData data)
        {
            InitBase();

            // Clear runs before the null check, so InitTable(null) empties the table but keeps the
            // previous size and _forceSize.
            Clear();
            if (data == null)
            {
                return;
            }

            // One measured width per column index; each is clamped to
            // MinColumnWidth..MaxColumnWidth below, e.g. 250 becomes 200 with the defaults.
            float[] cellWidths = TextSizeMeasurer.GetColumnWidths(_textComponentReference, data.Rows);
            
            float cursorX = 0f;
            // With top-left pivots, y runs downward as negative values, starting below the top
            // margin.
            float cursorY = -data.Margin.top;

            // Moves the object to the end of its siblings and pivots it at top-left. Rows stretch
            // horizontally between the top corners; cells do not stretch.
            void SetAnchorAndPivot(RectTransform rectTr, bool stretchHor)
            {
                rectTr.SetAsLastSibling();
                rectTr.pivot = Vector2.up;
                if (stretchHor)
                {
                    rectTr.SetAnchors(Vector2.up, Vector2.one); // (this also moves the anchored position...?)   
                }
                else
                {
                    rectTr.SetAnchors(Vector2.up, false);
                }
            }
            
            // Get rows
            for (var y = 0; y < data.Rows.Length; y++)
            {
                string[] row = data.Rows[y];
                
                cursorX = data.Margin.left;
                
                // Get row bg
                Image rowBg = _rowBackgroundPool.Get();
                rowBg.gameObject.SetActive(true);
                _activeRowBackgrounds.Add(rowBg);
                rowBg.name = $"row_{y}";
                RectTransform rowRectTr = rowBg.rectTransform;
                // Width offset 0 with stretched anchors makes the row span the table's full width.
                rowRectTr.sizeDelta = Vector2.up * data.RowHeight;
                SetAnchorAndPivot(rowRectTr, stretchHor: true);
                rowRectTr.anchoredPosition = Vector2.up * cursorY;
                
                // Get cells
                for (var x = 0; x < row.Length; x++)
                {
                    string cellText = row[x];
                    
                    TMP_Text cell = _cellPool.Get();
                    cell.text = cellText;
                    _activeCells.Add(cell);
                    
                    // Spacing goes only between columns. With the defaults and widths 50 and 80,
                    // cells sit at x 8 and 66 and the row ends at 146.
                    if (x > 0)
                    {
                        cursorX += data.ColumnSpacing;
                    }

                    float width = Mathf.Clamp(cellWidths[x], data.MinColumnWidth, data.MaxColumnWidth);
                    
                    RectTransform cellTr = cell.rectTransform;
                    // Cells are parented to their row, so a cell's anchored x is relative to the
                    // row while the row carries the y offset.
                    cellTr.SetParent(rowRectTr);
                    SetAnchorAndPivot(cellTr, stretchHor: false);
                    cellTr.sizeDelta = new Vector2(width, data.RowHeight);
                    cellTr.anchoredPosition = Vector2.right * cursorX;
                    
                    cell.gameObject.SetActive(true);
                    cursorX += width;
                }
                cursorY -= data.RowHeight;
            }

            // cursorX is reset for every row, so the total width follows the last row: 146 + 8 =
            // 154 in the example above. The height for 3 rows is 8 + 3 × 20 + 8 = 76.
            cursorX += data.Margin.right;
            cursorY -= data.Margin.bottom;

            _forceSize = new Vector2(cursorX, Mathf.Abs(cursorY));
            RectTr.sizeDelta = _forceSize.Value;
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            _activeCells.StyleText(TextType.Regular);

            // Bg colors
            for (var i = 0; i < _activeRowBackgrounds.Count; i++)
            {
                // Even rows (0, 2, …) use UiMediumDark and odd rows use UiDark.
                _activeRowBackgrounds[i].color = i % 2 == 0 ? style.UiMediumDark : style.UiDark;
            }

            // Update icons
            _tableIcons.Clear();
            _tableIcons.Add(_upIconId, style.UiIcons.TableSortUp);
            _tableIcons.Add(_downIconId, style.UiIcons.TableSortDown);
        }

        private void OnCellClick(Datum datum, Column column)
        {
            // The datum uid is parsed as a row index and the column idx picks the cell; a
            // non-numeric uid makes Int32.Parse throw.
            string value = _renderedRows[Int32.Parse(datum.uid)][column.idx];
            
            // Only values starting with "http" are opened, which also covers "https".
            if (value.Length >= 4 && value.Substring(0, 4) == "http")
            {
                PlatformSpecificCodeSwitcher.OpenUrl(value);
            }
        }

        // Fix force rebuild
        [UsedImplicitly]
        private void OnRectTransformDimensionsChange()
        {
            // Reapplies the size computed by InitTable whenever layout changes it; before the
            // first InitTable there is no stored size, so nothing happens.
            if (_forceSize.HasValue)
            {
                RectTr.sizeDelta = _forceSize.Value;
            }
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            ForceRefresh();
        }

        private void ForceRefresh()
        {
            // Grows the height by one unit now and restores the size captured here on the next
            // frame through InputHandler.CallNextFrame.
            Vector2 size = RectTr.sizeDelta;
            RectTr.sizeDelta = size + Vector2.up;
            InputHandler.Instance.CallNextFrame(() => { RectTr.sizeDelta = size; });
        }

        public void Clear()
        {
            // Hands every active cell and row background back to its pool, whose return actions
            // deactivate them.
            _activeCells.ReturnToPoolAndClear(_cellPool);
            _activeRowBackgrounds.ReturnToPoolAndClear(_rowBackgroundPool);
        }
    }
    
    /// <summary>
    /// Rows may differ in length: each row gets one cell per string, and the width of each column
    /// index comes from the measured widths.
    /// </summary>
    public class TableData
    {
        public string[][] Rows;
        public float ColumnSpacing = 8f;
        public readonly RectOffset Margin = new RectOffset(8,8,8,8);
        public float RowHeight = 20f;
        public float MinColumnWidth = 20f;
        public float MaxColumnWidth = 200f;

        public TableData(string[][] rows)
        {
            Rows = rows;
        }
    }
}
