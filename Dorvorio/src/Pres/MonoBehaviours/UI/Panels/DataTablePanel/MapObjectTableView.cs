/*
 * Shows a TableData as a sortable table widget and links its rows back to map objects. Init stores
 * the data, builds the sort icon map and calls InitTable, which adds one widget row per entry of
 * Rows and gives each row its position in Rows as uid. The hover, click and header-sort handlers
 * turn that uid back into a map object with ElementAt. Hovering a row sets that object's IsHovered
 * flag, clicks collect objects into a list passed to OnRowDelete, and header clicks re-sort the
 * shown rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.DataTable;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using SLS.Widgets.Table;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel
{
    public class MapObjectTableView : MonoBehaviour
    {
        public Table Table;
        /// <summary>
        /// Map objects picked by clicks; the same list instance is handed to OnRowDelete every
        /// time, so listeners see later changes to it.
        /// </summary>
        private List<MapObject> _rowToDelete = new List<MapObject>();
        private string[][] _tableDataRaw;
        private TableData _mapObjectTableData = new TableData();

        [FormerlySerializedAs("_loadingIndicator")]
        public Image LoadingIndicator;
        /// <summary>
        /// The keys "up" and "down" must match the headerIcon strings set in OnTableHeaderClick.
        /// </summary>
        Dictionary<string, Sprite> _tableIcons;
       
        [Header("Errors")] public TMP_Text ErrorText;
        public Action<List<MapObject>> OnRowDelete;
        
        /// <summary>
        /// The map object that is hovered, triggered by the table view.
        /// </summary>
        private MapObject _hoveredMapObject;
        private int _tooltipHoverId;

        /// <summary>
        /// Must run before any hover or click handler fires, since those handlers index
        /// _mapObjectTableData; SetTheme comes after InitTable so the new rows already exist when
        /// their cells are recoloured.
        /// </summary>
        public void Init(TableData tableData)
        {
            _mapObjectTableData = tableData;
            _tableIcons = new Dictionary<string, Sprite>
            {
                { "up", ApplicationSettings.Theme.UiStyle.UiIcons.TableSortUp },
                { "down", ApplicationSettings.Theme.UiStyle.UiIcons.TableSortDown }
            };
            InitTable(_mapObjectTableData);
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            if (Table != null)
            {
                ComponentStyling.StyleTable(Table, style);
                // Only theme indices 0 and 1 change the alternating row and body background
                // colours; any other index keeps the colours the table already has.
                switch (ApplicationSettings.Theme.Index)
                {
                    case 0:
                        Table.rowAltColor = style.UiDark;
                        Table.rowNormalColor = style.UiMedium;
                        Table.bodySizer.transform.parent.GetComponent<Image>().color =style.UiDark;
                        break;
                    case 1:
                        Table.rowAltColor = style.UiBorderColor;
                        Table.rowNormalColor = style.UiLight;
                        Table.bodySizer.transform.parent.GetComponent<Image>().color =style.UiLight;
                        break;
                }

                ComponentStyling.StyleTableScrollRectHandles(Table, style);
                Table.rowTextColor = style.UiMainFontColor;
                Table.headerTextColor = style.UiMainFontColor;
                Table.headerBorderColor = style.UiMainFontColor;
                Table.rowHoverColor = style.UiActivePrimary;

                foreach (var headercell in Table.headerRow.cells)
                {
                    headercell.SetColor();
                }

                foreach (var row in Table.rows)
                {
                    foreach (var cell in row.cells)
                    {
                        cell.SetColor();
                    }
                }
            }

            // DirtyNow and StartRenderEngine make the widget redraw with the new colours; when
            // Table is null, only the error text and loading indicator are styled.
            Table?.DirtyNow();
            Table?.StartRenderEngine();
            ComponentStyling.StyleText(ErrorText, TextType.Regular, style.UiMainFontColor);
            
            LoadingIndicator.color = style.IconColor.Alpha(0.75f);

        }

        private void InitTable(TableData tableData)
        {
            Table.ResetTable();
            // The hover handler is removed here and added again at the end, so calling Init more
            // than once does not stack subscriptions.
            Table.onHoverRowCallback -= OnTableRowHover;
            Table.selectionCallback = null;
            _rowToDelete.Clear();

            //initializing the column
            foreach (string column in tableData.Columns)
            {
                Table.AddTextColumn(column).horAlignment = Column.HorAlignment.LEFT;
            }

            Table.Initialize(OnRowClick, _tableIcons, true, OnTableHeaderClick);
            //initializing the row
            
            int i = 0;
            foreach (var mapobjdata in tableData.Rows)
            {
                // uid is the row's position in tableData.Rows, e.g. the third entry gets "2"; the
                // handlers parse it back with ElementAt, so Rows must keep the same order while
                // the table is shown.
                Datum _listRow = Datum.Body(i.ToString());
                foreach (var arraytext in mapobjdata.Value)
                {
                    _listRow.elements.Add(arraytext);
                }
                i++;
                Table.data.Add(_listRow);
            }

            Table.minHeaderHeight = 20;
            Table.minRowHeight = 20;
            Table.columnLineWidth = 5;
            
            //enable wordwraping
            foreach (var row in Table.rows)
            {
                foreach (var cell in row.cells)
                {
                    cell.text.enableWordWrapping = true;
                    cell.text.overflowMode = TextOverflowModes.Ellipsis;
                }
            }

            ComponentStyling.StyleTableScrollRectHandles(Table, ApplicationSettings.Theme.UiStyle);


            Table.onHoverRowCallback += OnTableRowHover;
            Table.StartRenderEngine();
        }

        /// <summary>
        /// Removes selected rows only from the widget's data; _mapObjectTableData is left as is, so
        /// the uids of the remaining rows still index it correctly.
        /// </summary>
        public void OnDeleteRowClicked()
        {
            foreach (var row in Table.selectedDatumSet)
            {
                Table.data.Remove(row);
            }

            _rowToDelete.Clear();
        }


        private void OnTableRowHover(Row hoveredrow, bool isHovered)
        {
            if (hoveredrow != null)
            {
                // The header row has "Header" in its uid and is not a map object, so it is
                // skipped; a null row means the pointer left the table, and the hover is cleared.
                if (!hoveredrow.datum.uid.Contains("Header"))
                {
                    var selectedRow = _mapObjectTableData.Rows.ElementAt(Int32.Parse(hoveredrow.datum.uid));
                    SetMapObjectHovered(selectedRow.Key, isHovered);
                }
            }
            else
            {
                SetMapObjectHovered(null, false);
            }
        }

        private void SetMapObjectHovered(MapObject mapObject, bool isHovered)
        {
            // The previously hovered object is unflagged first, so at most one map object is
            // hovered through this view.
            if (_hoveredMapObject != null)
            {
                _hoveredMapObject.IsHovered.Value = false;
            }

            if (mapObject != null)
            {
                mapObject.IsHovered.Value = isHovered;
            }

            _hoveredMapObject = mapObject;
        }

        private void OnTableHeaderClick(Column column, PointerEventData e)
        {
            foreach (Column c in Table._columns)
            {
                if (c != column)
                {
                    c.headerIcon = null;
                }
            }

            // The first click on a column (icon not "down") sorts descending and shows "down"; the
            // next sorts ascending and shows "up". Every other column loses its icon.
            var growing = column.headerIcon == "down";
            column.headerIcon = growing ? "up" : "down";
            var columnIndex = column.idx;

            var rowValues = _mapObjectTableData.Rows.Values.ToList();
            var newRowArrays = rowValues.ToList();
            newRowArrays.Sort(((row1, row2) =>
            {
                // Values with exactly two dots are compared as year+month+day strings:
                // "05.03.2021" becomes "20210305" and sorts before "01.04.2021" ("20210401"). If
                // only one side has three parts, both are compared as plain strings.
                if (row1[columnIndex].Split('.').Length == 3 && row2[columnIndex].Split('.').Length == 3)
                {
               
                    string[] s1 = row1[columnIndex].Split('.');
                    string s1modifed = s1[2] + s1[1] + s1[0];
                    string[] s2 = row2[columnIndex].Split('.');
                    string s2modifed = s2[2] + s2[1] + s2[0];
                    if (!growing)
                    {
                        return s2modifed.CompareTo(s1modifed);
                    }
                    else
                    {
                        return s1modifed.CompareTo(s2modifed);
                    }
                }
                else
                {
                    if (!growing)
                    {
                        return row2[columnIndex].CompareTo(row1[columnIndex]);
                    }
                    else
                    {
                        return row1[columnIndex].CompareTo(row2[columnIndex]);
                    }
                }

            }));
            _tableDataRaw = newRowArrays.Select(r => r.ToArray()).ToArray();

            // The rows are rebuilt in sorted order, and each keeps its position in
            // _mapObjectTableData as uid, so after a sort a uid still points to the same map
            // object.
            Table.data.Clear(true);
            
            for (int g = 0; g <_tableDataRaw.Length; g++)
            {
                // IndexOf finds the original position by reference, because newRowArrays holds the
                // same list objects as rowValues.
                Datum _listRow = Datum.Body(rowValues.IndexOf(newRowArrays[g]).ToString());
                foreach (var str in _tableDataRaw[g])
                {
                    _listRow.elements.Add(str);
                }

                Table.data.Add(_listRow);
            }
        }
        /// <summary>
        /// Identifying the selected raw
        /// </summary>
        /// <param name="datum"></param>
        /// <param name="column"></param>
        private void OnRowClick(Datum datum, Column column)
        {
            var selectedRow = _mapObjectTableData.Rows.ElementAt(Int32.Parse(datum.uid));
            if (!_rowToDelete.Contains(selectedRow.Key))
            {
                // With more than one row selected, the clicked object is added to the list;
                // otherwise the list is reset to just this object. An object already in the list
                // is ignored, and OnRowDelete is not raised for it.
                if (Table.selectedDatumSet.Count > 1)
                {
                     _rowToDelete.Add(selectedRow.Key);
                }
                else
                {
                    _rowToDelete.Clear();
                    _rowToDelete.Add(selectedRow.Key);
                    _tooltipHoverId = Int32.Parse(datum.uid);
                }
                OnRowDelete?.Invoke(_rowToDelete);
            }
        }

    }
}
