/*
 * Runs a dockable attribute table panel with one tab per data type, a table of map object rows
 * under each tab, and an Excel export. Map objects come in through AddToTablePanel,
 * OpenDataTablePanel or saved settings. Each one gets a tab through AddContentTypeButton, and its
 * row data is kept in a shared TableContainer keyed by data type and content type string. Tabs,
 * row pickers and the counter are rebuilt from that container whenever the active tab, its data
 * source or its rows change. Tab button names are the content type string without its
 * three-character prefix, and "Npd" is put back in front to look the key up again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataTable;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Table;
using Dorvorio.Startup;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SelectableStyle = Dorvorio.Pres.Utils.SelectableStyle;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel
{
    /// <summary>
    /// Panel for attribute tables; the key shared by all its maps is the (DataType, content type
    /// string) pair carried by each MapObject as DataTypeContentKeyVal.
    /// </summary>
    public class DataTablePanel : UiPanel
    {
        /// <summary>
        /// Holds the row model, item pool and selected objects per key; it is the single source the
        /// panel renders from and deletes from.
        /// </summary>
        private readonly TableContainer _tableContainer = new TableContainer();

        /// <summary>
        /// Map objects from the latest AddToTablePanel batch whose key was found; it is cleared at
        /// the start of each batch.
        /// </summary>
        public List<MapObject> newSelectedItem = new List<MapObject>();

        /// <summary>
        /// Collects content types that have no table key during a batch, so they are logged
        /// together afterwards; keyed by DataType, so a repeated DataType keeps only the last
        /// content type.
        /// </summary>
        private readonly Dictionary<DataType, string> _invalidDataType = new Dictionary<DataType, string>();
        /// <summary>
        /// Keeps the exact delegate each tab subscribed to OnDataSourcesUpdated, because only that
        /// same instance can later be unsubscribed in DeleteContentType.
        /// </summary>
        private readonly Dictionary<KeyValuePair<DataType, string>, Action> _dataSourcesUpdatedHandlers = new Dictionary<KeyValuePair<DataType, string>, Action>();

        private enum RenderType
        {
            MapObjectList,
            Table
        }

        private DataTablePanelContent _content;
        private RenderType _renderType;
        private string[][] _rows;

        private MapObjectList _listRenderer;
        private MapObjectTableView _tableView;

        /// <summary>
        /// Sorted map objects offered in the row picker; position i here is picker option i + 1.
        /// </summary>
        private List<MapObject> _rowMapObjects = new List<MapObject>();
        /// <summary>
        /// Rows picked in the table view for deletion, filled by RowToDeleteFromTableView and
        /// consumed when the delete button is clicked.
        /// </summary>
        private readonly List<MapObject> _rowToRemove = new List<MapObject>();
        /// <summary>
        /// Index into _content.DataTypeButtons of the highlighted tab; it is kept in step when tabs
        /// before it are removed.
        /// </summary>
        private int activeTabButtonIndex;
        
        protected override string InitialPanelName => "Attribute table ";
        protected override Vector2 PreferredSize => new Vector2(450, 260);
        public override Vector2 MinimumSize => new Vector2(450, 200);
        
        public override bool DestroyOnClose => true;

        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Table;

        /// <summary>
        /// The saved section state is the JSON built by GetSettings; SetSettings reads the same
        /// shape back.
        /// </summary>
        public override string[] SectionRefParams => new [] { GetSettings() };

        /// <summary>
        /// Applies a style to the content, the table view and the list renderer, then re-highlights
        /// the active tab; the count check guards the list index when no tabs exist.
        /// </summary>
        private void SetTheme(IUiStyle style)
        {
            _content.SetTheme(style);
            if (_tableView != null)
            {
                _tableView.SetTheme(style);
            }
            
            if (_renderType == RenderType.MapObjectList)
            {
                _listRenderer?.SetTheme(style);
            }
            
            if (_content.DataTypeButtons.Count > 0)
            {
                RefreshButtonIndicator(_content.DataTypeButtons[activeTabButtonIndex]);
            }
        }

        /// <summary>
        /// Adds a batch of map objects as rows. An object whose content type has no table key is
        /// only logged. A known one gets its tab created first, which creates its model entry, so
        /// the AttributeTableModel and SelectedMapObjectsKeVal lookups after it are valid. A
        /// missing row is seeded empty and the object's inspector option is switched to Remove. The
        /// last valid key is redrawn only if its tab is the active one. If the batch holds no valid
        /// object, the panel closes after logging.
        /// </summary>
        public void AddToTablePanel(IEnumerable<MapObject> mapObjects)
        {
            _content.ExportButton.interactable = false;
            // Stays default, with key 0, until a valid object is seen; the check after the loop
            // depends on that.
            KeyValuePair<DataType, string> activeKeyValue = new KeyValuePair<DataType, string>();
            ShowContentTypeDropdown( false);
            newSelectedItem.Clear();
            foreach (var mapObject in mapObjects)
            {
                if (GetTableKeyVal(mapObject.ContentType).Key !=0)
                {
                    AddContentTypeButton(mapObject.DataTypeContentKeyVal);
                    newSelectedItem.Add(mapObject);
                    if (!_tableContainer.AttributeTableModel[mapObject.DataTypeContentKeyVal].Rows.ContainsKey(mapObject))
                    {
                        _tableContainer.SetEmptyRowValue(mapObject.DataTypeContentKeyVal, mapObject);
                        RefreshInspectorTableOption(mapObject, MapObject.AttributeTableState.Remove);
                    }

                    if (!_tableContainer.SelectedMapObjectsKeVal[mapObject.DataTypeContentKeyVal].Contains(mapObject))
                    {
                        _tableContainer.SelectedMapObjectsKeVal[mapObject.DataTypeContentKeyVal].Add(mapObject);
                    }

                    activeKeyValue = mapObject.DataTypeContentKeyVal;
                }
                else
                {
                    _invalidDataType[mapObject.DataType] = mapObject.ContentType;
                }
            }

            if (activeKeyValue.Key != 0 && IsActiveContentTypeButton(activeKeyValue))
            {
                RefreshTableView(activeKeyValue);
            }

            if (newSelectedItem.Count > 0)
            {
                InvalidDataTypeError();
                // Asks the container to fill the rows added in this batch.
                _tableContainer.AddListRow();
            
            }else
            {
                InvalidDataTypeError();
                Close();
            }
        }

        /// <summary>
        /// Logs one error per recorded content type and empties the record, so the next batch
        /// starts clean.
        /// </summary>
        private void InvalidDataTypeError()
        {
            if (_invalidDataType.Count <= 0)
            {
                return;
            }
            foreach (var entry in _invalidDataType)
            {
                Debug.LogError($"Not attribute table data found for {entry.Value} DataType");
            }
            _invalidDataType.Clear();
        }

        /// <summary>
        /// Single-object path: ensures the tab exists, marks it active, shows its table, then
        /// appends the row only if the object is not already in it.
        /// </summary>
        private void AddToTablePanel(MapObject mapObject)
        {
            ShowContentTypeDropdown( false);
            AddContentTypeButton(mapObject.DataTypeContentKeyVal);
            // Child 0 of a tab button is switched on here for the tab of the opened object.
            GetContentTypeButton(mapObject.DataTypeContentKeyVal).transform.GetChild(0).gameObject.SetActive(true);
            RefreshButtonIndicator(GetContentTypeButton(mapObject.DataTypeContentKeyVal));
            _content.deleteRowButton.gameObject.SetActive(false);
            _content.ExportButton.interactable = false;
            RefreshTableView(mapObject.DataTypeContentKeyVal);
            if (!_tableContainer.AttributeTableModel[mapObject.DataTypeContentKeyVal].Rows.ContainsKey(mapObject))
            {
                AddNewRow(mapObject);
                RefreshInspectorTableOption(mapObject, MapObject.AttributeTableState.Remove);
            }
        }

        /// <summary>
        /// Opens the panel through MainPanels when it is closed; in both cases the object is then
        /// added.
        /// </summary>
        public void OpenDataTablePanel(MapObject mapObject)
        {
            if (!IsOpen)
            {
                MainPanels.SetOpen<DataTablePanel>(true);
                AddToTablePanel(mapObject);
            }
            else
            {
                AddToTablePanel(mapObject);
            }
        }

        /// <summary>
        /// Builds the panel once: the container is initialised before the content prefab is
        /// created, and handlers are wired for raw data arrival, closing, theme changes, resizing,
        /// export and row loading. Delete and export start hidden or disabled until rows exist.
        /// </summary>
        public override UiPanel InitPanel()
        {
            _tableContainer.Init();
            _content = UnityEngine.Object.Instantiate(UiManager.Instance.UiContainer.Panels.DataTablePanelContentPrefab);
            
            InitUiPanel(_content.RectTr());
            Header.SetIcon(ApplicationSettings.Theme.UiStyle.UiIcons.Table);
            ShowContentTypeDropdown(true);
            _content.deleteRowButton.gameObject.SetActive(false);
            _content.ExportButton.interactable = false;
            _content.addNewDataType.onClick.AddListener(() =>
            {
                ShowContentTypeDropdown( true);
            });
            
            _tableContainer.GotRawAttribute += OnGotRawValue;

            OnClose += OnCloseCleanUp;
            OnSetTheme += SetTheme;
            OnResized += () =>
            {
                SetTheme(ApplicationSettings.Theme.UiStyle);
            };
            _content.ExportButton.onClick.AddListener(() =>
            {
                ExcelExport();
            });
            SetLoadingBar(false);
            // NewRowAdded passes a bool that drives the loading bar directly; OnGotRawValue hides
            // it again.
            _tableContainer.NewRowAdded += SetLoadingBar;
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        private void SetLoadingBar(bool active)
        {
            _content.loadingBar.gameObject.SetActive(active);
        }

        /// <summary>
        /// Buttons are matched by name, so the given button is shown Active and every other tab
        /// Normal.
        /// </summary>
        private void RefreshButtonIndicator(Button dataTypeButton)
        {
            foreach (var button in _content.DataTypeButtons)
            {
                ComponentStyling.SetSelectableColors(button, button.name == dataTypeButton.name ? SelectableStyle.Active : SelectableStyle.Normal);
            }
        }

        /// <summary>
        /// Shows or hides the data type picker. When showing, it lists every table content type
        /// with its prefix stripped, sorted, behind a "--DataType--" placeholder at index 0. With
        /// no table attributes loaded it shows a load error instead.
        /// </summary>
        private void ShowContentTypeDropdown(bool show)
        {
            if (_tableContainer.TableAttr.Count != 0)
            {
                _content.DataTypeSearchInputField.gameObject.SetActive(show);
                if (show)
                {
                    string[] tableContentType = _tableContainer.TableAttr
                        .Select(x => x.TableContentType.Remove(0, 3))
                        .ToArray();
                    tableContentType.Sort();
                    // Union places the placeholder first and drops repeated names.
                    var newArr = new[] {"--DataType--"}.Union(tableContentType);
                    _content.DataTypeSearchInputField.SetOptions(newArr ,0);
                    _content.DataTypeSearchInputField.OnValueChanged += AddNewContentTypeTab;

                    // Clicking outside closes the picker only when a tab already exists; with no
                    // tabs it stays open.
                    if (_content.DataTypeButtons.Count > 0)
                    {
                        InputHandler.Instance.SetClickOutside(() => {
                            ShowContentTypeDropdown(false);
                        }, _content.DataTypeSearchInputField.RectTr(), _content.DataTypeSearchInputField.DropdownContent);
                    }
                }
            }
            else
            {
                _content.DataTypeSearchInputField.gameObject.SetActive(false);
                _content.dataSourceErrorText.gameObject.SetActive(true);
                _content.dataSourceErrorText.text = "Error loading attribute table data. Try reloading the app or contacting support.";
            }
        }

        /// <summary>
        /// Index 0 is the placeholder and is ignored. Any other choice is turned back into a key by
        /// restoring the "Npd" prefix, gets its tab, and the picker closes and unsubscribes.
        /// </summary>
        private void AddNewContentTypeTab(int index)
        {
            if (index != 0)
            {
                var tab = GetTableKeyVal("Npd" + _content.DataTypeSearchInputField.ValueText);
                AddContentTypeButton(tab);
                _content.DataTypeSearchInputField.gameObject.SetActive(false);
                _content.DataTypeSearchInputField.OnValueChanged -= AddNewContentTypeTab;
                LayoutRebuilder.ForceRebuildLayoutImmediate(_content.DataTypeButtonContainer.transform.parent.RectTr());
            }
        }

        /// <summary>
        /// Creates a tab only for a key not yet in the model, so calling it again for a known key
        /// only rebuilds the layout. A new tab registers the key in the container, becomes the
        /// active tab, gets a close handler and a data source listener, and loads or disables its
        /// UI depending on whether its data type currently has map objects.
        /// </summary>
        private void AddContentTypeButton(KeyValuePair<DataType, string> dataTypeContentKeyVal)
        {
            if (!_tableContainer.AttributeTableModel.ContainsKey(dataTypeContentKeyVal))
            {
                var button = Instantiate(_content.DataTypeButton, _content.DataTypeButtonContainer);
                // For a value such as "NpdWell" the button is named "Well"; lookups elsewhere
                // rebuild the key from that name.
                button.name = dataTypeContentKeyVal.Value.Remove(0,3);
                button.transform.GetChild(1).GetComponent<TMP_Text>().text = dataTypeContentKeyVal.Value.Remove(0,3);
                // Child 1 holds the label, child 2 the close button and child 3 the icon; key 0
                // falls back to the point icon.
                button.transform.GetChild(3).GetComponent<Image>().sprite = dataTypeContentKeyVal.Key == 0 ? GeoType.Point.Sprite() : dataTypeContentKeyVal.Key.Sprite();
                _tableContainer.AddNewDataType(dataTypeContentKeyVal);
                button.gameObject.SetActive(true);
                _content.DataTypeButtons.Add(button);
                _content.TabsBorder.gameObject.SetActive(true);
                _content.deleteRowButton.gameObject.SetActive(false);
                RefreshButtonIndicator((button));
                activeTabButtonIndex = TabButtonIndex(button);
                
                // Close handler: removes the key's rows and model, then moves to the next tab, or
                // the previous one if this was last, before removing the button. Example: tabs A,
                // B, C with C active at 2; closing A activates B at index 1, then A is removed and
                // the active index drops to 0, which is where B now is.
                button.transform.GetChild(2).GetComponent<Button>().onClick.AddListener((() =>
                {
                    var keyVal = GetTableKeyVal("Npd" + button.name);
                    DeleteContentType(keyVal);
                    var index = _content.DataTypeButtons.FindInstanceID(button);

                    if (_content.DataTypeButtons.Count > index + 1)
                    {
                        RefreshDataTablePanel(_content.DataTypeButtons.ElementAt(index + 1));
                    }
                    else if(index != 0)
                    {
                        RefreshDataTablePanel(_content.DataTypeButtons.ElementAt(index - 1));
                    }
                    _content.DataTypeButtons.Remove(button);
                    if (activeTabButtonIndex > index)
                    {
                        activeTabButtonIndex--;
                    }
                    Destroy(button.gameObject);

                    // No tab remains. The table, row search and add-row controls are
                    // hidden, and the data type picker is reopened.
                    if (_content.DataTypeButtons.Count == 0)
                    {
                        _content.deleteRowButton.gameObject.SetActive(false);
                        if (_tableView)
                        {
                            _tableView.gameObject.SetActive(false);
                        }
                            
                        _content.RowSearchInputField.gameObject.SetActive(false);
                        _content.AddNewRow.gameObject.SetActive(false);
                        ShowContentTypeDropdown(true);
                    }
                }));

                Singleton<ContentManager>.Instance.TryGetDataTypeContent(dataTypeContentKeyVal.Key, out var obj);

                if (obj != null && obj.MapObjectCount != 0)
                {
                    LoadUi(dataTypeContentKeyVal);
                }
                else
                {
                    DisableUi(dataTypeContentKeyVal);
                }

                // Stored before subscribing so DeleteContentType can detach this same delegate.
                _dataSourcesUpdatedHandlers[dataTypeContentKeyVal] = () => { OnDatatypeChange(dataTypeContentKeyVal); };
                Singleton<ContentManager>.Instance.OnDataSourcesUpdated += _dataSourcesUpdatedHandlers[dataTypeContentKeyVal];

                button.onClick.AddListener((() => { RefreshDataTablePanel(button); } ));
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(_content.DataTypeButtonContainer.transform.parent.RectTr());
        }

        /// <summary>
        /// Called when data sources change; only the active tab is reloaded or disabled, and other
        /// tabs catch up when selected.
        /// </summary>
        private void OnDatatypeChange(KeyValuePair<DataType, string> keyVal)
        {
            Singleton<ContentManager>.Instance.TryGetDataTypeContent(keyVal.Key,out var obj);
            if (IsActiveContentTypeButton(keyVal))
            {
                if (obj != null && obj.MapObjectCount != 0)
                {
                    LoadUi(keyVal);
                }
                else
                {
                    DisableUi(keyVal);
                }
                
            }
        }

        /// <summary>
        /// Switches to the tab of the given button. Clicking the tab that is already active does
        /// nothing except rebuild the layout.
        /// </summary>
        private void RefreshDataTablePanel(Button button)
        {
            var keyVal = GetTableKeyVal("Npd" + button.name);
            
            if (!IsActiveContentTypeButton(keyVal))
            {
                RefreshButtonIndicator(button);
                activeTabButtonIndex = TabButtonIndex(button);
                _content.deleteRowButton.gameObject.SetActive(false);
                if (_tableView)
                {
                    _tableView.gameObject.SetActive(false);
                }
                Singleton<ContentManager>.Instance.TryGetDataTypeContent(keyVal.Key, out var obj);
                if (obj != null && obj.MapObjectCount != 0)
                {
                    LoadUi(keyVal);
                }
                else
                {
                    DisableUi(keyVal);
                }
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(_content.DataTypeButtonContainer.transform.parent.RectTr());
        }

        private int TabButtonIndex(Button button)
        {
            return _content.DataTypeButtons.FindInstanceID(button);
        }
        
        /// <summary>
        /// Shows the "not loaded" state for a key and deletes all its rows, which also switches
        /// each object's inspector option back to Add.
        /// </summary>
        private void DisableUi(KeyValuePair<DataType, string> tableKeyValue)
        {
            _content.RowSearchInputField.gameObject.SetActive(false);
            _content.AddNewRow.gameObject.SetActive(false);
            _content.datatypeErrorText.gameObject.SetActive(false);
            RefreshCounter(false, tableKeyValue);
            _content.dataSourceErrorText.gameObject.SetActive(true);
            _content.dataSourceErrorText.text = tableKeyValue.Key + " is not loaded";
            if (_tableView)
            {
                _tableView.gameObject.SetActive(false);
            }
            
            if(_tableContainer.AttributeTableModel[tableKeyValue].Rows.Any())
            {
                DeleteRow(tableKeyValue, _tableContainer.AttributeTableModel[tableKeyValue].Rows.Keys.ToList());
            }
        }
        
        private void LoadUi(KeyValuePair<DataType, string> tableKeyValue)
        {
            _content.datatypeErrorText.gameObject.SetActive(false);
            RefreshTableView(tableKeyValue);
        }

        /// <summary>
        /// Compares the active button's name with the key value minus its prefix; false when there
        /// are no tabs.
        /// </summary>
        private bool IsActiveContentTypeButton(KeyValuePair<DataType, string> tabKeyVal)
        {
            return _content.DataTypeButtons.Count > 0 && _content.DataTypeButtons[activeTabButtonIndex].name == tabKeyVal.Value.Remove(0, 3);
        }

        /// <summary>
        /// Returns the key of the active tab, or a default pair when no tabs exist; it is used when
        /// saving settings.
        /// </summary>
        private KeyValuePair<DataType, string> ActiveTabKeyValuePair()
        {
            var activeTabKeyValue = new KeyValuePair<DataType, string>();
            foreach (var buttons in _content.DataTypeButtons)
            {
                if (buttons.name.Equals(_content.DataTypeButtons[activeTabButtonIndex].name))
                {
                    activeTabKeyValue = GetTableKeyVal("Npd" + buttons.name);
                }
            }

            return activeTabKeyValue;
        }
        
        /// <summary>
        /// Returns null when no tab matches, which SetSettings checks.
        /// </summary>
        private Button GetContentTypeButton(KeyValuePair<DataType, string> tabKeyVal)
        {
            foreach (var button in _content.DataTypeButtons)
            {
                if (button.name == tabKeyVal.Value.Remove(0, 3)) return button;
            }

            return null;
        }

        /// <summary>
        /// The row picker for the "NpdProspect" key filters map objects by the content type
        /// "Prospect", while the model and counter keep the full key.
        /// </summary>
        private void RefreshTableView(KeyValuePair<DataType, string> tabKeys)
        {
            GetRowDropDown(tabKeys.Value == "NpdProspect" ? new KeyValuePair<DataType, string>(tabKeys.Key, "Prospect") : tabKeys);
            RefreshCounter(true, tabKeys);
            GenerateTableView(_tableContainer.AttributeTableModel[tabKeys]);
        }

        /// <summary>
        /// Shows loaded rows over total rows, where loaded means rows not still in the item pool.
        /// With 5 rows and 2 still pooled it shows "3/5".
        /// </summary>
        private void RefreshCounter(bool active, KeyValuePair<DataType, string> tabKeys)
        {
            _content.responseCounter.gameObject.SetActive(active);
            if (active)
            {
                var value = _tableContainer.AttributeTableModel[tabKeys].Rows.Count - _tableContainer.TableItemPool[tabKeys].Count;
                _content.responseCounter.text = $"{value}/{_tableContainer.AttributeTableModel[tabKeys].Rows.Count}";
            }
        }

        /// <summary>
        /// Nothing happens when the content manager has no entry for the data type; an entry with
        /// zero map objects disables the tab instead.
        /// </summary>
        private void GetRowDropDown(KeyValuePair<DataType, string> tabKey)
        {
            if (Singleton<ContentManager>.Instance.TryGetDataTypeContent(tabKey.Key, out var obj))
            {
                if (obj.MapObjectCount != 0)
                {
                    RefreshRowDropDown(obj, tabKey, true);
                }
                else
                {
                    DisableUi(tabKey);
                }
            }
        }

        /// <summary>
        /// Rebuilds the row picker from the map objects of the data type whose ContentType matches,
        /// sorted, and replaces the add-row handler so only one is attached at a time.
        /// </summary>
        private void RefreshRowDropDown(DataTypeContent content, KeyValuePair<DataType, string> tabKey, bool isActive)
        {
            _rowMapObjects.Clear();
            _content.AddNewRow.onClick.RemoveAllListeners();
            _rowMapObjects = content.AllMapObjects.Where((x) => x.ContentType == tabKey.Value).ToList();
            _rowMapObjects.Sort();
            _content.RowSearchInputField.gameObject.SetActive(isActive);
            _content.AddNewRow.gameObject.SetActive(isActive);
            _content.RowSearchInputField.gameObject.SetActive(isActive);
            _content.RowSearchInputField.ResetOptions();
            // Option 0 is a placeholder label, for example "--Add Wells --". Real map objects
            // start at option 1, which is why the handler below subtracts one from the selected
            // index. Every name is kept, even a repeated one, so the indexes stay aligned.
            string[] tableContentType =
                new[] { "--Add " + (tabKey.Value == "Prospect" ? tabKey.Value : tabKey.Value.Remove(0, 3)) + "s --"}.Concat(
                    _rowMapObjects
                        .Select(x => x.Name.Value)
                        .ToArray()).ToArray();
            
            _content.RowSearchInputField.SetOptions(tableContentType, 0);
            _content.AddNewRow.onClick.AddListener(() =>
            {
                // Option 0 is the placeholder, so nothing is added; an object already in its table
                // is skipped.
                if (_content.RowSearchInputField.Value != 0)
                {
                    if (!_tableContainer.AttributeTableModel[_rowMapObjects[_content.RowSearchInputField.Value - 1].DataTypeContentKeyVal].Rows.ContainsKey(_rowMapObjects[_content.RowSearchInputField.Value - 1]))
                    {
                        AddNewRow(_rowMapObjects[_content.RowSearchInputField.Value - 1]);
                        RefreshInspectorTableOption(_rowMapObjects[_content.RowSearchInputField.Value - 1], MapObject.AttributeTableState.Remove);
                    }
                }           
            });
            
            
        }

        /// <summary>
        /// Appends one row through the container, then refreshes the counter and redraws the table
        /// of that object's key.
        /// </summary>
        private void AddNewRow(MapObject mapObject)
        {
            _tableContainer.AddNewRow(mapObject);
            RefreshCounter(true, mapObject.DataTypeContentKeyVal);
            GenerateTableView(_tableContainer.AttributeTableModel[mapObject.DataTypeContentKeyVal]);
        }

        /// <summary>
        /// The table view is created lazily on first use, together with the delete button handler,
        /// so later calls only re-show it and re-Init it with the new data.
        /// </summary>
        private void GenerateTableView(TableData tableData)
        {
            if (!_tableView)
            {
                _content.ExportButton.gameObject.SetActive(true);
                _tableView = Instantiate(_content.TableView, _content.AttributeTableContainer);
                _tableView.gameObject.SetActive(true);
                _tableView.Init(tableData);
                _tableView.OnRowDelete += RowToDeleteFromTableView;
                _content.deleteRowButton.onClick.AddListener(() =>
                {
                    // The table view is told about the click first; then the rows stored by
                    // RowToDeleteFromTableView are removed once for each tab whose name matches
                    // the active one.
                    _tableView.OnDeleteRowClicked();
                    foreach (var button in _content.DataTypeButtons)
                    {
                        if (button.name.Equals(_content.DataTypeButtons[activeTabButtonIndex].name))
                        {
                            DeleteRowInTableContainer(_rowToRemove);
                        }
                    }
                });
            }
            else
            {
                _tableView.gameObject.SetActive(true);
                _tableView.Init(tableData);
            }
        }

        /// <summary>
        /// Copies the selection reported by the table view and reveals the delete button.
        /// </summary>
        private void RowToDeleteFromTableView(List<MapObject> rowToRemove)
        {
            _rowToRemove.Clear();
            _content.deleteRowButton.gameObject.SetActive( true);
            _rowToRemove.AddRange(rowToRemove);
        }

        /// <summary>
        /// Removes each object from both the row model and the item pool of the given key and
        /// resets its inspector option to Add, then updates the counter.
        /// </summary>
        private void DeleteRow(KeyValuePair<DataType, string> attributeModelKeyVal, List<MapObject> rowToRemove)
        {
            foreach (var mapObject in rowToRemove)
            {
                _tableContainer.AttributeTableModel[attributeModelKeyVal].Rows.Remove(mapObject);
                _tableContainer.TableItemPool[attributeModelKeyVal].Remove(mapObject.ContentId);
                RefreshInspectorTableOption(mapObject, MapObject.AttributeTableState.Add);
            }
            RefreshCounter(true, attributeModelKeyVal);
        }

        /// <summary>
        /// Needs a non-empty list whose objects share one key, since the key is read from the first
        /// element; the table view is re-initialised afterwards.
        /// </summary>
        public void DeleteRowInTableContainer(List<MapObject> rowToRemove)
        {
            DeleteRow(rowToRemove[0].DataTypeContentKeyVal, rowToRemove);
            _tableView.Init(_tableContainer.AttributeTableModel[rowToRemove[0].DataTypeContentKeyVal]);
            _content.deleteRowButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Deleting a tab's data clears its rows, detaches its data source listener and drops its
        /// entries from the model, pool and selection maps, in that order.
        /// </summary>
        private void DeleteContentType(KeyValuePair<DataType, string> keyVal)
        {
            if (_tableContainer.AttributeTableModel[keyVal].Rows.Any())
            {
                DeleteRow(keyVal, _tableContainer.AttributeTableModel[keyVal].Rows.Keys.ToList());
            }
            
            if (_dataSourcesUpdatedHandlers.Remove(keyVal, out var onDataSourcesUpdated))
                Singleton<ContentManager>.Instance.OnDataSourcesUpdated -= onDataSourcesUpdated;
            _tableContainer.AttributeTableModel.Remove(keyVal);
            _tableContainer.TableItemPool.Remove(keyVal);
            _tableContainer.SelectedMapObjectsKeVal.Remove(keyVal);
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(_content.DataTypeButtonContainer.transform.parent.RectTr());
        }

        /// <summary>
        /// Sets the object's attribute table state and asks it to refresh its options; Remove marks
        /// an object that has a row, Add one that does not.
        /// </summary>
        private void RefreshInspectorTableOption(MapObject mapObject, MapObject.AttributeTableState attributeState)
        {
            mapObject.AttTableState = attributeState;
            mapObject.RefreshOptions();
        }

        /// <summary>
        /// Looks up the key whose value equals the content type, mapping "Prospect" to
        /// "NpdProspect" first. It returns the first match, or DataType.Any with an empty value
        /// when none is found.
        /// </summary>
        private KeyValuePair<DataType, string> GetTableKeyVal(string contentType)
        {
            if (contentType == "Prospect")
            {
                contentType = "NpdProspect";
            }
            var result =  _tableContainer.TableKeyValuePair.Where(x => x.Value == contentType).ToList();
           
            if (result.Count > 0)
            {
                return result.ElementAt(0);
            }
            return new KeyValuePair<DataType, string>(DataType.Any,"");
        }

        /// <summary>
        /// Raw attribute data arrived for a key. The loading bar is hidden, export becomes
        /// possible, and the table and counter are redrawn only if that key's tab is active.
        /// </summary>
        private void OnGotRawValue(KeyValuePair<DataType, string> activeTabKeyVal)
        {
            SetLoadingBar(false);
            if (activeTabKeyVal.Key != 0)
            {
                _content.ExportButton.interactable = true;
                if (IsActiveContentTypeButton(activeTabKeyVal))
                {
                    GenerateTableView(_tableContainer.AttributeTableModel[activeTabKeyVal]);
                    RefreshCounter(true, activeTabKeyVal);    
                }
            }
        }

        /// <summary>
        /// Writes one sheet per non-empty table, named after the stripped content type plus
        /// "_Sheet", with column names in row 0 and one row per map object from row 1. The file is
        /// written only when the dialog was not cancelled and a path came back. The model is
        /// serialized to JSON before the export call and passed to DeserializeTableAttribute after
        /// ExportExcelFile returns.
        /// </summary>
        private void ExcelExport()
        {
            string json = JsonConvert.SerializeObject(_tableContainer.AttributeTableModel);
            PlatformSpecificCodeSwitcher.ExportExcelFile("dorvorio_table_export.xlsx",(cancelled, path) =>
            {
                if (!cancelled)
                {
                    IWorkbook workbook = new XSSFWorkbook();
                    foreach (var tableContainer in _tableContainer.AttributeTableModel)
                    {
                        if (tableContainer.Value.Rows.Count != 0)
                        {
                            ISheet excelSheet = workbook.CreateSheet((tableContainer.Key.Value.Remove(0, 3) + "_Sheet"));
                            var columnIndex = 0;
                            IRow headerColumn = excelSheet.CreateRow(0);
                            foreach (var col in tableContainer.Value.Columns)
                            {
                                headerColumn.CreateCell(columnIndex).SetCellValue(col);
                                columnIndex++;
                            }

                            var rowIndex = 1;
                            foreach (var rows in tableContainer.Value.Rows.Values)
                            {
                                IRow row = excelSheet.CreateRow(rowIndex);
                                var colIndex = 0;
                                foreach (var col in rows)
                                {
                                    row.CreateCell(colIndex).SetCellValue(col);
                                    colIndex++;
                                }

                                rowIndex++;
                            }
                        }
                    }

                    if (path != null)
                    {
                        using (var fileData = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            workbook.Write(fileData);
                        }
                    }
                }
            }); 
            _tableContainer.DeserializeTableAttribute(json);
        }

        /// <summary>
        /// On close, all tabs and rows are cleared, selection manager table mode is turned off and
        /// the raw data handler is detached.
        /// </summary>
        private void OnCloseCleanUp()
        {
            OnClear();
            SelectionManager.Instance.TableViewActive = false;
            _tableContainer.GotRawAttribute -= OnGotRawValue;
        }

        /// <summary>
        /// Deletes each tab's content type through its button name, then destroys every child of
        /// the button container and empties the button list.
        /// </summary>
        private void OnClear()
        {
            foreach (var button in _content.DataTypeButtons)
            {
                var keyVal = GetTableKeyVal("Npd" + button.name);
                DeleteContentType(keyVal);
            }

            foreach (Transform child in _content.DataTypeButtonContainer)
            {
                Destroy(child.gameObject);
            }

            _content.DataTypeButtons.Clear();
        }

        /// <summary>
        /// Gathers the row key of every row in every table, for saving.
        /// </summary>
        private List<MapObjectIdentifier> GetTableContent()
        {
            List<MapObjectIdentifier> tableObjects = new List<MapObjectIdentifier>();
            foreach (var keyVal in _tableContainer.AttributeTableModel)
            {
                foreach (var pair in keyVal.Value.Rows)
                {
                    tableObjects.Add(pair.Key);
                }
            }
            return tableObjects;

        }

        /// <summary>
        /// Saves the active tab key and all row objects as JSON; this is the value exposed through
        /// SectionRefParams.
        /// </summary>
        private string GetSettings()
        {
            var json = new AttributeTableSettingJson(new AttributeTableModel(ActiveTabKeyValuePair(), GetTableContent()));
            return JsonConvert.SerializeObject(json);
        }

        /// <summary>
        /// Restores a saved panel: clears the current tabs, resolves saved identifiers that still
        /// have a reference, adds those objects, then activates the saved tab if it exists. It
        /// returns null when the input is null or nothing could be restored.
        /// </summary>
        public DataTablePanel SetSettings(string model)
        {
            if (model != null)
            {
                OnClear();
                var attributeTableModel = JsonConvert.DeserializeObject<AttributeTableSettingJson>(model)?.ToNiceObject();
                List<MapObject> tableContent = new List<MapObject>();
                if (attributeTableModel != null)
                {
                    foreach (var identifier in attributeTableModel.TableMapObjects)
                    {
                        if (identifier.HasReference)
                        {
                            tableContent.Add(identifier.Reference);
                        }
                    }
                    if (tableContent.Any())
                    {
                        AddToTablePanel(tableContent);
                        //Load row data first then the tab
                        var activeTabButton = GetContentTypeButton(attributeTableModel.ActiveTabKeyVal);
                        if (activeTabButton != null)
                        {
                            RefreshDataTablePanel(activeTabButton);
                        }
                        return this;
                    }
                }
            }
            return null;
        }
    }
}
