/*
 * Fills a virtualized Tacticsoft TableView from an item list, with optional text search. Data
 * holds every item and _filteredData holds the ones shown. DataSource reads _filteredData through
 * a shared reference, so filtering replaces that list's contents and then asks the table to
 * reload. SetLayout must run first, because it creates the data source and wires the search
 * controls through BaseInit.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using Sirenix.Utilities;
using Tacticsoft;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
	public abstract class AbstractTableViewLayout<TItem, TItemUi> : MonoBehaviour
		where TItemUi : TableViewRow<TItem>
	{
		private RectTransform _rectTr;
		private ScrollRect _scrollRect;
		private RectTransform _scrollRectTr;
		private VerticalLayoutGroup _layout;

		[SerializeField] private TableView _tableView;
		[SerializeField] private TItemUi _itemPrefab;
		
		[Header("Search components (optional)")]
		[SerializeField] private TMP_InputField _searchField;
		[SerializeField] private Button _clearSearchButton;

		/// <summary>
		/// Holds the full, unfiltered set; RowCount counts this list, not the rows on screen.
		/// </summary>
		protected readonly List<TItem> Data = new List<TItem>();
		private readonly List<TItem> _filteredData = new List<TItem>();
		private readonly Guid _dirtyGuid = Guid.NewGuid();
		private DataSource _dataSource;

		public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
		public ScrollRect ScrollRect => _scrollRect ?? (_scrollRect = _tableView.GetComponent<ScrollRect>());
		public RectTransform ScrollRectTr => _scrollRectTr ?? (_scrollRectTr = _tableView.RectTr());
		public VerticalLayoutGroup Layout => _layout ?? (_layout = ScrollRect.content.GetComponent<VerticalLayoutGroup>());
		public int RowCount => Data.Count;

		
		private void BaseInit()
		{
			// The data source doubles as the "initialised" flag, so listeners are added once.
			if (_dataSource != null) return;
			
			if (_searchField != null)
			{
				_searchField.onValueChanged.AddListener(Search);
				// When a search field is assigned, the clear button is expected to be assigned
				// too.
				_clearSearchButton.onClick.AddListener(ClearSearch);
			}
			
			_dataSource = new DataSource(_filteredData, _itemPrefab, GetRowHeight);
			_tableView.dataSource = _dataSource;
		}

		/// <summary>
		/// Answers the table's questions about row count, height and cells. Every cell it creates
		/// is recorded in UiItems so StyleTableView can restyle it later.
		/// </summary>
		internal class DataSource : ITableViewDataSource
		{
			private readonly TItemUi _prefab;
			private readonly List<TItem> _data;
			private readonly Func<int, float> _getRowHeight;

			public readonly List<TItemUi> UiItems = new List<TItemUi>();

			public DataSource(List<TItem> data, TItemUi prefab, Func<int, float> getRowHeight)
			{
				_prefab = prefab;
				_data = data;
				_getRowHeight = getRowHeight;
			}

			public int GetNumberOfRowsForTableView(TableView tableView) => _data.Count;
			public float GetHeightForRowInTableView(TableView tableView, int row) => _getRowHeight(row);

			public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
			{
				var ui = tableView.GetReusableCell(_prefab.reuseIdentifier) as TItemUi;

				// InitBase runs only on newly instantiated cells; reused cells skip it, while Init
				// runs on every request with that row's item.
				if (ui == null)
				{
					ui = Instantiate(_prefab);
					ui.InitBase();
					UiItems.Add(ui);
				}

				var data = _data[row];
				ui.Init(data);
				
				ui.gameObject.SetActive(true);
				return ui;
			}
		}
		
		protected abstract float GetRowHeight(int index);

		/// <summary>
		/// Resetting the search afterwards shows the full new data and empties the search field.
		/// </summary>
		protected void SetLayout(IEnumerable<TItem> data)
		{
			BaseInit();

			Data.Clear();
			if (data != null) Data.AddRange(data);
			
			ClearSearch();
		}

		private void SetFilteredLayout(IEnumerable<TItem> filteredData)
		{
			_filteredData.Clear();
			_filteredData.AddRange(filteredData);
			_tableView.RequestDataReload();
			EnsureLayoutHeight();
		}

		public void ClearLayout()
		{
			SetLayout(null);
		}

		public void StyleTableView(IUiStyle style)
		{
			if (_searchField != null)
			{
				_searchField.StyleInputField(style);
				_clearSearchButton.SetSelectableColors(SelectableStyle.Icon);
			}
			
			// Only cells that already exist are restyled; cells created afterwards are not
			// restyled here.
			ScrollRect.StyleScrollRect(style);

			ScrollRect.horizontalScrollbarSpacing = 0;
			ScrollRect.verticalScrollbarSpacing = 0;

			if (_dataSource != null)
			{
				foreach (var ui in _dataSource.UiItems)
				{
					ui.SetTheme(style);
				}
			}
		}

		public void ClearSearch()
		{
			Search(string.Empty);
		}

		protected void RefreshSearch()
		{
			if (_searchField == null) return;
			
			Search(_searchField.text);
		}
		
		private void Search(string searchText)
		{
			// Empty or whitespace text shows all of Data, and the field is cleared without raising
			// onValueChanged, which would call Search again.
			var isEmpty = searchText.IsNullOrWhitespace();
			_clearSearchButton?.gameObject.SetActive(!isEmpty);
			
			if (isEmpty)
			{
				SetFilteredLayout(Data);
				_searchField?.SetTextWithoutNotify(string.Empty);
				return;
			}
			
			// The text is lowercased before being passed to MatchesSearch; the item's side of the
			// comparison is left to the override.
			var lower = searchText.ToLower();
			// The lazy iterator runs when SetFilteredLayout copies it into _filteredData.
			SetFilteredLayout(GetMatchingValues()); 
			
			IEnumerable<TItem> GetMatchingValues()
			{
				foreach (var item in Data)
				{
					if (MatchesSearch(item, lower)) yield return item;
				}
			}
		}

		/// <summary>
		/// The default throws, so any subclass that assigns a search field or passes non-empty text
		/// must override this.
		/// </summary>
		protected virtual bool MatchesSearch(TItem tem, string searchText)
		{
			throw new NotImplementedException($"{nameof(MatchesSearch)} isn't implemented");
		}

		public void EnsureLayoutHeight()
		{
			// Activate and deactivate a property to force it to recalculate the layout
			InputHandler.Instance.CallTimer(.5f, () =>
			{
				ScrollRectTr.offsetMax = Vector2.right;
				InputHandler.Instance.CallNextFrameId(_dirtyGuid.ToString(), () => { ScrollRectTr.offsetMax = Vector2.zero; });
			});
		}

		public void UpdateRowHeight(int index)
		{
			_tableView.NotifyCellDimensionsChanged(index);
		}

		protected void ForceRefresh()
		{
			_tableView.RequestDataReload();
		}
	}
}
