// Stand-in for SLS Widgets' Table: keeps columns, data and selection, builds a header row and one row
// per datum as UI objects with text cells (so their texts can be read), and reports cell clicks,
// header clicks and row hovers to its callbacks. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SLS.Widgets.Table
{
    public class Column
    {
        public enum HorAlignment
        {
            LEFT
        }

        public HorAlignment horAlignment;
        public string header;
        /// <summary>Id of the icon shown in the header (a key of the icon dictionary), or null.</summary>
        public string headerIcon;
        public int idx;
    }

    /// <summary>One row's data: its id and one element per column.</summary>
    public class Datum
    {
        public string uid;
        public List<string> elements = new List<string>();

        public static Datum Body(string uid) => new Datum { uid = uid };
    }

    public class Row
    {
        public Datum datum;
        public List<Cell> cells = new List<Cell>();
        public GameObject gameObject;
        internal Image Background;
        internal bool IsHeader;
        internal bool IsHovered;
    }

    public class Cell
    {
        public TMP_Text text;
        public Column column;
        internal Row Row;
        internal Table Table;

        /// <summary>Applies the table's current colours to the cell and its row.</summary>
        public void SetColor()
        {
            text.color = Row.IsHeader ? Table.headerTextColor : Table.rowTextColor;
            if (Row.IsHeader) return;
            var index = Table.rows.IndexOf(Row);
            Row.Background.color = Row.IsHovered || Table.selectedDatumSet.Contains(Row.datum)
                ? Table.rowHoverColor
                : index % 2 == 1 ? Table.rowAltColor : Table.rowNormalColor;
        }
    }

    /// <summary>The table's data; adding or removing a datum adds or removes its row.</summary>
    public class DatumList : IEnumerable<Datum>
    {
        private readonly List<Datum> _items = new List<Datum>();
        private readonly Table _table;

        internal DatumList(Table table)
        {
            _table = table;
        }

        public void Add(Datum datum)
        {
            _items.Add(datum);
            _table.AddRow(datum);
        }

        public bool Remove(Datum datum)
        {
            if (!_items.Remove(datum)) return false;
            _table.RemoveRow(datum);
            return true;
        }

        public void Clear(bool render = false)
        {
            foreach (var datum in _items.ToArray()) Remove(datum);
            if (render) _table.StartRenderEngine();
        }

        public IEnumerator<Datum> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Table : MonoBehaviour
    {
        public Color rowNormalColor = Color.white;
        public Color rowAltColor = Color.white;
        public Color rowHoverColor = Color.grey;
        public Color rowTextColor = Color.black;
        public Color headerTextColor = Color.black;
        public Color headerBorderColor = Color.black;
        public float minHeaderHeight = 20f;
        public float minRowHeight = 20f;
        public float columnLineWidth = 1f;

        public List<Column> _columns = new List<Column>();

        /// <summary>Called with the datum and column of a clicked body cell.</summary>
        public Action<Datum, Column> selectionCallback;

        /// <summary>Called when the pointer enters (true) or leaves (false) a row.</summary>
        public Action<Row, bool> onHoverRowCallback;

        private DatumList _data;
        private RectTransform _bodySizer;
        private Action<Column, PointerEventData> _headerClickCallback;
        private bool _multiSelect;
        private bool _initialized;

        public DatumList data => _data ??= new DatumList(this);
        public Row headerRow { get; private set; }
        public List<Row> rows { get; } = new List<Row>();
        public HashSet<Datum> selectedDatumSet { get; } = new HashSet<Datum>();

        /// <summary>The object the body rows sit in; its parent holds the body background.</summary>
        public RectTransform bodySizer
        {
            get
            {
                if (_bodySizer != null) return _bodySizer;
                var body = new GameObject("Body", typeof(RectTransform), typeof(Image));
                body.transform.SetParent(transform, false);
                var sizer = new GameObject("BodySizer", typeof(RectTransform));
                sizer.transform.SetParent(body.transform, false);
                return _bodySizer = sizer.GetComponent<RectTransform>();
            }
        }

        /// <summary>Removes all columns, data, rows and the selection.</summary>
        public void ResetTable()
        {
            data.Clear();
            if (headerRow != null) Destroy(headerRow.gameObject);
            headerRow = null;
            _columns.Clear();
            selectedDatumSet.Clear();
            _initialized = false;
        }

        public Column AddTextColumn(string header)
        {
            var column = new Column { header = header, idx = _columns.Count };
            _columns.Add(column);
            return column;
        }

        /// <summary>Builds the header from the columns added; rows follow the data from now on.</summary>
        public void Initialize(Action<Datum, Column> selectionCallback, Dictionary<string, Sprite> icons,
            bool multiSelect, Action<Column, PointerEventData> headerClickCallback)
        {
            this.selectionCallback = selectionCallback;
            _multiSelect = multiSelect;
            _headerClickCallback = headerClickCallback;

            var header = new Datum { uid = "Header" };
            foreach (var column in _columns) header.elements.Add(column.header);
            headerRow = BuildRow(header, transform, true);
            _initialized = true;
            foreach (var datum in data) AddRow(datum);
        }

        /// <summary>Brings every row's texts and colours up to date with the data and settings.</summary>
        public void StartRenderEngine()
        {
            var shown = new HashSet<Datum>();
            foreach (var row in rows) shown.Add(row.datum);
            selectedDatumSet.RemoveWhere(d => !shown.Contains(d));
            if (headerRow != null) Refresh(headerRow);
            foreach (var row in rows) Refresh(row);
        }

        public void DirtyNow() => StartRenderEngine();

        internal void AddRow(Datum datum)
        {
            if (!_initialized) return;
            rows.Add(BuildRow(datum, bodySizer, false));
        }

        internal void RemoveRow(Datum datum)
        {
            var row = rows.Find(r => r.datum == datum);
            if (row == null) return;
            rows.Remove(row);
            Destroy(row.gameObject);
        }

        internal void CellClicked(Cell cell, PointerEventData eventData)
        {
            if (cell.Row.IsHeader)
            {
                _headerClickCallback?.Invoke(cell.column, eventData);
                Refresh(headerRow);
                return;
            }

            var adds = _multiSelect && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));
            if (!adds) selectedDatumSet.Clear();
            selectedDatumSet.Add(cell.Row.datum);
            foreach (var row in rows) Refresh(row);
            selectionCallback?.Invoke(cell.Row.datum, cell.column);
        }

        internal void RowHovered(Row row, bool isHovered)
        {
            row.IsHovered = isHovered;
            if (!row.IsHeader) Refresh(row);
            onHoverRowCallback?.Invoke(row, isHovered);
        }

        private Row BuildRow(Datum datum, Transform parent, bool isHeader)
        {
            var rowObject = new GameObject(isHeader ? "Header" : "Row " + datum.uid, typeof(RectTransform), typeof(Image));
            rowObject.transform.SetParent(parent, false);
            var row = new Row { datum = datum, gameObject = rowObject, Background = rowObject.GetComponent<Image>(), IsHeader = isHeader };
            foreach (var column in _columns)
            {
                var cellObject = new GameObject(column.header, typeof(RectTransform));
                cellObject.transform.SetParent(rowObject.transform, false);
                var cell = new Cell { text = cellObject.AddComponent<TextMeshProUGUI>(), column = column, Row = row, Table = this };
                cellObject.AddComponent<TableCellEvents>().Cell = cell;
                row.cells.Add(cell);
            }
            Refresh(row);
            return row;
        }

        private void Refresh(Row row)
        {
            foreach (var cell in row.cells)
            {
                var i = cell.column.idx;
                var value = i < row.datum.elements.Count ? row.datum.elements[i] : "";
                if (row.IsHeader && cell.column.headerIcon != null) value += " [" + cell.column.headerIcon + "]";
                cell.text.text = value;
                cell.SetColor();
            }
        }
    }

    /// <summary>Passes pointer clicks and hovers on a cell to its table; a press on a cell is the cell's, not the panel's around it.</summary>
    public class TableCellEvents : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Cell Cell;

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData) => Cell.Table.CellClicked(Cell, eventData);

        public void OnPointerEnter(PointerEventData eventData) => Cell.Table.RowHovered(Cell.Row, true);

        public void OnPointerExit(PointerEventData eventData) => Cell.Table.RowHovered(Cell.Row, false);
    }
}
