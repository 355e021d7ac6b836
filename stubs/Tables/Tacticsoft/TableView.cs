// Stand-in for Tacticsoft's TableView: a recycling list that asks its data source for the row count,
// the row heights and the cells of the rows in view, and keeps those cells as children of its scroll
// content, top to bottom. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    /// <summary>A row's view; cells with the same reuseIdentifier are recycled for one another.</summary>
    public class TableViewCell : MonoBehaviour
    {
        public virtual string reuseIdentifier => GetType().Name;
    }

    [RequireComponent(typeof(ScrollRect))]
    public class TableView : MonoBehaviour
    {
        private ITableViewDataSource _dataSource;
        private ScrollRect _scrollRect;
        private bool _requiresReload;
        private float[] _rowTops = new float[0];
        private float[] _rowHeights = new float[0];
        private readonly SortedDictionary<int, TableViewCell> _visibleCells = new SortedDictionary<int, TableViewCell>();
        private readonly Dictionary<string, LinkedList<TableViewCell>> _reusableCells = new Dictionary<string, LinkedList<TableViewCell>>();

        public ITableViewDataSource dataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                _requiresReload = true;
            }
        }

        public ScrollRect scrollRect
        {
            get
            {
                if (_scrollRect == null) EnsureScrollRect();
                return _scrollRect;
            }
        }

        private void Awake()
        {
            if (_scrollRect == null) EnsureScrollRect();
        }

        private void Update()
        {
            if (_requiresReload) ReloadData();
        }

        /// <summary>The table reloads from its data source on the next frame.</summary>
        public void RequestDataReload()
        {
            _requiresReload = true;
        }

        /// <summary>Asks the data source again for rows, heights and the cells in view.</summary>
        public void ReloadData()
        {
            _requiresReload = false;
            foreach (var row in new List<int>(_visibleCells.Keys)) HideRow(row);
            if (_dataSource == null)
            {
                _rowTops = new float[0];
                _rowHeights = new float[0];
                return;
            }

            var count = _dataSource.GetNumberOfRowsForTableView(this);
            _rowHeights = new float[count];
            for (var i = 0; i < count; i++) _rowHeights[i] = _dataSource.GetHeightForRowInTableView(this, i);
            LayOutRows();
            RefreshVisibleRows();
        }

        /// <summary>A hidden cell with that identifier, or null when there is none to reuse.</summary>
        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            if (!_reusableCells.TryGetValue(reuseIdentifier, out var cells) || cells.Count == 0) return null;
            var cell = cells.First.Value;
            cells.RemoveFirst();
            return cell;
        }

        /// <summary>Asks the data source again for the height of one row.</summary>
        public void NotifyCellDimensionsChanged(int row)
        {
            if (_dataSource == null || row < 0 || row >= _rowHeights.Length) return;
            _rowHeights[row] = _dataSource.GetHeightForRowInTableView(this, row);
            LayOutRows();
            if (_visibleCells.TryGetValue(row, out var cell)) SetCellHeight(cell, _rowHeights[row]);
            RefreshVisibleRows();
        }

        private void EnsureScrollRect()
        {
            _scrollRect = GetComponent<ScrollRect>();
            if (_scrollRect == null) _scrollRect = gameObject.AddComponent<ScrollRect>();
            if (_scrollRect.content == null)
            {
                var content = new GameObject("Content", typeof(RectTransform));
                content.transform.SetParent(transform, false);
                _scrollRect.content = content.GetComponent<RectTransform>();
            }
            if (_scrollRect.content.GetComponent<VerticalLayoutGroup>() == null)
                _scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            _scrollRect.onValueChanged.AddListener(_ => RefreshVisibleRows());
        }

        private void LayOutRows()
        {
            _rowTops = new float[_rowHeights.Length];
            var top = 0f;
            for (var i = 0; i < _rowHeights.Length; i++)
            {
                _rowTops[i] = top;
                top += _rowHeights[i];
            }
            var content = scrollRect.content;
            content.sizeDelta = new Vector2(content.sizeDelta.x, top);
        }

        /// <summary>
        /// Shows the rows overlapping the view (all rows when the view has no height yet) and hides
        /// the others, keeping the shown cells in row order.
        /// </summary>
        private void RefreshVisibleRows()
        {
            if (_dataSource == null) return;
            var viewTop = Mathf.Max(0f, scrollRect.content.anchoredPosition.y);
            var viewHeight = ((RectTransform)transform).rect.height;
            for (var row = 0; row < _rowHeights.Length; row++)
            {
                var inView = viewHeight <= 0f
                    || (_rowTops[row] + _rowHeights[row] > viewTop && _rowTops[row] < viewTop + viewHeight);
                if (inView && !_visibleCells.ContainsKey(row)) ShowRow(row);
                else if (!inView && _visibleCells.ContainsKey(row)) HideRow(row);
            }
            var index = 0;
            foreach (var cell in _visibleCells.Values) cell.transform.SetSiblingIndex(index++);
        }

        private void ShowRow(int row)
        {
            var cell = _dataSource.GetCellForRowInTableView(this, row);
            cell.transform.SetParent(scrollRect.content, false);
            cell.gameObject.SetActive(true);
            SetCellHeight(cell, _rowHeights[row]);
            _visibleCells[row] = cell;
        }

        private void HideRow(int row)
        {
            var cell = _visibleCells[row];
            _visibleCells.Remove(row);
            if (cell == null) return;
            cell.gameObject.SetActive(false);
            if (!_reusableCells.TryGetValue(cell.reuseIdentifier, out var cells))
            {
                cells = new LinkedList<TableViewCell>();
                _reusableCells[cell.reuseIdentifier] = cells;
            }
            cells.AddLast(cell);
        }

        private static void SetCellHeight(TableViewCell cell, float height)
        {
            if (cell.transform is RectTransform rectTransform)
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
            var layoutElement = cell.GetComponent<LayoutElement>();
            if (layoutElement != null) layoutElement.preferredHeight = height;
        }
    }
}
