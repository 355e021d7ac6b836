/*
 * Keeps one TableData per (DataType, content type) key and fills its rows with attribute values
 * fetched through the web client. Init must run first: it creates the dictionaries and collects
 * the keys from the table attribute contents held by ContentManager. AddNewDataType creates an
 * empty table whose columns come from that key's COLUMN attributes. AddNewRow then adds a
 * placeholder row for a map object, records its ContentId as pending in TableItemPool and requests
 * its data. The response callback matches each returned item to a row by ReferenceContentId,
 * replaces the row, clears the pending id and raises GotRawAttribute, which also fires with an
 * empty key on empty or failed responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataTable;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Table;
using Dorvorio.Models.API.Content;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel
{
    public class TableContainer
    {
        private TableData TableData { get; set; }
        public readonly List<KeyValuePair<DataType, string>> TableKeyValuePair = new List<KeyValuePair<DataType, string>>();
        public readonly Dictionary<KeyValuePair<DataType, string>, List<MapObject>> SelectedMapObjectsKeVal = new Dictionary<KeyValuePair<DataType, string>, List<MapObject>>();
        /// <summary>
        /// Read from ContentManager on every access, so adding to it changes that shared list.
        /// </summary>
        public List<TableAttributesContent> TableAttr => ContentManager.Instance.TableAttributes;

        public Dictionary<KeyValuePair<DataType, string>,TableData> AttributeTableModel { get; private set; }
        

        /// <summary>
        /// Per key, the ContentIds whose rows still hold placeholders; an id is removed once its
        /// attributes arrive.
        /// </summary>
        public Dictionary<KeyValuePair<DataType, string>, List<Guid>> TableItemPool;


        public Action<KeyValuePair<DataType, string>> GotRawAttribute;

        public Action<bool> NewRowAdded;
        
         public void Init()
        {
            AttributeTableModel = new Dictionary<KeyValuePair<DataType, string>, TableData>();
            TableData = new TableData();
            TableItemPool = new Dictionary<KeyValuePair<DataType, string>, List<Guid>>();
            
            // Each call appends to TableKeyValuePair, which is not cleared here, so repeated calls
            // add duplicate keys.
            foreach(var i in TableAttr.Select(i=>new{ i.TableDataType, i.TableContentType}))
            {
                TableKeyValuePair.Add(new KeyValuePair<DataType, string>(i.TableDataType.GetDataType(), i.TableContentType));
            }
        }
        
        private void SetProspectAttr()
        {
            TableAttributesContent item = new TableAttributesContent();
            item.ContentId = Guid.Empty;
            item.ContentType = "TableAttributes";
            item.TableDataType = "Prospect";
            item.TableContentType = "NpdProspect";

            TableAttributes attr1 = new TableAttributes();
            attr1.Type = "COLUMN";
            // "Name" must stay first, because SetEmptyRowValue writes the map object's name into
            // column 0.
            attr1.Columns.Add("Name");
            attr1.Columns.Add("ReportedByCompany");
            attr1.Columns.Add("Block");
            attr1.Columns.Add("ProspectType");
            attr1.Columns.Add("Case");
            attr1.Columns.Add("ReferenceDocument");
            attr1.Columns.Add("AssessmentYear");
            attr1.Columns.Add("StructuralElement");
            attr1.Columns.Add("TypeOfTrap");
            attr1.Columns.Add("WaterDepthMeterMsl");
            attr1.Columns.Add("SeismicDatabase");
            attr1.Columns.Add("Probability(TotalCase)");
            attr1.Columns.Add("Probability(OilCase)");
            attr1.Columns.Add("Probability(GasCase)");
            attr1.Columns.Add("Probability(OilAndGasCase)");
            attr1.Columns.Add("Probability(ReservoirP1)");
            attr1.Columns.Add("Probability(TrapP2)");
            attr1.Columns.Add("Probability(ChargeP3)");
            attr1.Columns.Add("Probability(RetentionP4)");

            item.Attributes.Add(attr1);

            
            // The Prospect attributes are added only when no entry for "NpdProspect" exists yet.
            if (TableAttr.Where(x => x.TableContentType == item.TableContentType).ToList().Count == 0)
            {
                TableAttr.Add(item);
            }
        }

        public void AddToTableModel(Dictionary<DataType, TableData> tableContent)
        {
            foreach (var item in tableContent)
            {
                // Only the DataType part of each key is compared and the first matching key from
                // Init is used; a DataType with no key makes ElementAt throw.
                var getDataTypeContentTypeKey =
                    TableKeyValuePair.Where(x => x.Key == item.Key).ElementAt(0);
                AttributeTableModel[getDataTypeContentTypeKey] = item.Value;

            }
        }

        public void AddNewDataType(KeyValuePair<DataType, string> tabKey)
        {
            // A key already in the model is ignored. Otherwise an attribute entry matching both
            // the content type and the DataType name must exist, or ElementAt(0) throws; the new
            // table also becomes the TableData property.
            if (!AttributeTableModel.Keys.Contains(tabKey))
            {
                var tableAttr = TableAttr.Where(x => x.TableContentType == tabKey.Value 
                        && x.TableDataType == tabKey.Key.ToString());
                TableData = GetColumn(tableAttr.ElementAt(0).Attributes);
                AttributeTableModel.Add(tabKey,TableData);
                TableItemPool.Add(tabKey, new List<Guid>());
                SelectedMapObjectsKeVal.Add(tabKey, new List<MapObject>());
            }
               
        }




        /// <summary>
        /// Creating the table from the passed data model
        /// </summary>
        /// <param name="attributeToFetch"></param>
        /// <returns></returns>
        private TableData GetColumn(List<TableAttributes> attributeToFetch)
        {
            var table = new TableData();
            foreach (var attr in attributeToFetch)
            {
                // Only COLUMN entries define the table. If there are several, the last one's
                // columns are used, and the table shares that column list rather than copying it.
                if (attr.Type == "COLUMN")
                {
                    table.Columns = new List<string>();
                    table.Columns = attr.Columns;
                    table.Rows = new Dictionary<MapObject, List<string>>();
                }
            }
            return table;
        }
        
        public void AddNewRow(MapObject mapObject)
        {
            // Requires AttributeTableModel to already have the object's key, i.e. AddNewDataType
            // has run for it; an object already in the table is skipped and no second request is
            // sent.
            if (!AttributeTableModel[mapObject.DataTypeContentKeyVal].Rows.ContainsKey(mapObject))
            {
                SetEmptyRowValue(mapObject.DataTypeContentKeyVal, mapObject);

                Debug.Log("NewRow Added" + mapObject.NameRef + " ");
                NewRowAdded?.Invoke(true);
                GetSingleDataFromCloud(mapObject);
            }
        }

        public void AddListRow()
        {
            NewRowAdded?.Invoke(true);
            // Requests data for every selected object of every key but adds no placeholder rows;
            // the response updates only objects that already have a row.
            if (SelectedMapObjectsKeVal.Count != 0)
            {
                foreach (var keyValPair in SelectedMapObjectsKeVal)
                {
                    GetListDataFromCloud(keyValPair.Key, keyValPair.Value);
                }
            }
        }

        
        
        public void SetEmptyRowValue(KeyValuePair<DataType, string> tabKey, MapObject mapObject)
        {
            var data = new List<string>();
            foreach (var column in AttributeTableModel[tabKey].Columns)
            {
                data.Add("Data N/A");
            }

            // Every cell starts as "Data N/A" and column 0 gets the name, e.g. columns Name,
            // Block, Case give [NameRef, "Data N/A", "Data N/A"]; a table with no columns makes
            // this index throw.
            data[0] = mapObject.NameRef;
            AttributeTableModel[tabKey].Rows.Add(mapObject,data);
            TableItemPool[tabKey].Add(mapObject.ContentId);
        }
        
        

        
        private void GetListDataFromCloud(KeyValuePair<DataType, string> tabKey,
                                          List<MapObject> mapObjects)
        {
            List<Guid> ids = new List<Guid>();
            var counter = 0;
            foreach (MapObject mapObject in mapObjects)
            {   
                ids.Add(mapObject.ContentId);
                // Ids are sent in batches. The check comes before the increment, so the first
                // request carries 152 ids and later ones 151, and the call after the loop sends
                // the rest: 200 objects go out as 152 + 48. That last call runs even when no ids
                // are left.
                if (counter > 150)
                {
                    GetMapObjectAttribute(tabKey, ids);
                    ids.Clear();
                    counter = 0;
                }
                counter++;
            }
            GetMapObjectAttribute(tabKey, ids);
        }

        private void GetSingleDataFromCloud(MapObject mapObject)
        {
            GetMapObjectAttribute(mapObject.DataTypeContentKeyVal, new List<Guid>{mapObject.ContentId});
        }
        private void GetMapObjectAttribute(KeyValuePair<DataType, string> tabKey,
                                           List<Guid> ids)
        {
            KeyValuePair<DataType, string> tabKeyVal = new KeyValuePair<DataType, string>();
            var requestContentType = tabKey.Value;
            
            // Rows keyed "NpdProspect" are requested with the content type "Prospect".
            if (string.Equals(requestContentType, "NpdProspect"))
            {
                requestContentType = "Prospect";
            }
            
            SessionManager.Instance.WebClient.GetRawDataItemList(requestContentType, ids, (req, res) =>
            {
                if (HttpExtensions.IsNonNullAndSuccess(res))
                {
                    // The body wraps the items: its result field is parsed again as a JSON array,
                    // and each element is parsed into a dictionary from field name to value.
                    GetCosmosItemsAsStringModel deserializedResult = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                    object[] deserializedResponse =JsonConvert.DeserializeObject<object[]>(deserializedResult.result.ToString());
                    if (deserializedResponse != null && deserializedResponse.Length!=0)
                    {
                        foreach (var i in deserializedResponse)
                        {
                            var dic = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(i.ToString());
                            MapObject mapObject = GetMapObjectReference(tabKey, dic);
                            if (mapObject != null)
                            {
                                AttributeTableModel[mapObject.DataTypeContentKeyVal].Rows[mapObject] =
                                    UpdateSingleRowValue(mapObject.DataTypeContentKeyVal, dic);
                                // After the loop, tabKeyVal holds the key of the last matched
                                // object; if none matched, it stays a default pair with a null
                                // content type.
                                tabKeyVal = mapObject.DataTypeContentKeyVal;
                                TableItemPool[mapObject.DataTypeContentKeyVal].Remove(mapObject.ContentId);
                            }
                        }

                        GotRawAttribute?.Invoke(tabKeyVal);
                    }
                    else
                    {
                        Debug.Log($"Got Empty value for.{tabKey.Key}");
                        // Empty and failed responses still raise GotRawAttribute, with a new
                        // DataType and an empty content type.
                        GotRawAttribute?.Invoke(new KeyValuePair<DataType, string>(new DataType(), ""));
                    }
                }
                else
                {
                    Debug.Log("Raw Attribute failed." + res.FormatMessage());
                    GotRawAttribute?.Invoke(new KeyValuePair<DataType, string>(new DataType(), ""));
                }
            });
        }

        private MapObject GetMapObjectReference(KeyValuePair<DataType, string> tabKey, 
                                                Dictionary<string, object> dic)
        {
            foreach (var i in AttributeTableModel[tabKey].Rows)
            {
                // ContentIds are compared as strings with the item's ReferenceContentId; an item
                // without that field throws KeyNotFoundException.
                if (i.Key.ContentId.ToString()==
                    dic["ReferenceContentId"].ToString())
                {
                    return i.Key;
                }
            }
            return null;

        }

        
        private List<string> UpdateSingleRowValue(KeyValuePair<DataType, string> tabKey,
                                                  Dictionary<string, object> response)
        {
            var row = new List<string>();
            foreach (var colName in AttributeTableModel[tabKey].Columns)
            {
                // Values are taken in column order by exact column name, so column 0 now comes
                // from the response instead of NameRef; a missing or null value becomes "Data
                // N/A".
                if (response.TryGetValue(colName, out var value) && value != null)
                    row.Add(value.ToString());
                else
                    row.Add("Data N/A");
            }
            return row;
        }
        
        public void DeserializeTableAttribute(string jsonObj)
        {
            List<KeyValuePair<DataType, string>> listOut = new List<KeyValuePair<DataType, string>>();
            var vectorDict = JsonConvert.DeserializeObject<Dictionary<string,TableDataDto>>(jsonObj);
            if (vectorDict != null)
                foreach (var vec in vectorDict)
                {
                    var contentType = vec.Key.Split(',');
                    // Each key is split at commas; the first part loses its first character and
                    // the second part its last, so "(A,B)" gives "A", parsed with GetDataType, and
                    // "B". A key with no comma makes contentType[1] throw.
                    var m = new KeyValuePair<DataType, string>(contentType[0].Remove(0, 1).GetDataType(), contentType[1].Remove(contentType[1].Length-1, 1));
                    listOut.Add(m);
                }
        }
    }
}
