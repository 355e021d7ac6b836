/*
 * Pulls raw attribute records from the web client for the map objects shown in a data table and
 * passes them on grouped by data type. An event chain set up in Init drives the work. A change to
 * TableMapObjects registers any unseen data types. Each new type collects its objects into
 * DataTypeMapObjects and triggers a request for every registered type. Each successful response is
 * parsed, reduced to plain scalar attributes and raised through OnRawAttributeValue. The two Json
 * classes convert table settings and table data into array-based forms and back.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Newtonsoft.Json;
using UnityEngine;
using BestHTTP;
using Dorvorio.IO.Serialization;
using Dorvorio.Models.DataTable;
using Dorvorio.Models.Tags;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Models.API.Content;
using Sirenix.OdinInspector;


namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel
{
    /// <summary>
    /// Pairs the active tab, a data type with a content-type string, with the identifiers of the
    /// map objects listed in the table.
    /// </summary>
    public class AttributeTableModel : System.IEquatable<AttributeTableModel>
    {
       
        public readonly List<MapObjectIdentifier> TableMapObjects;
        public KeyValuePair<DataType, string> ActiveTabKeyVal;

        /// <summary>
        /// tableMapObjects must not be null, because the log line reads its Count.
        /// </summary>
        public AttributeTableModel(KeyValuePair<DataType, string> activeTabKeyVal,
            List<MapObjectIdentifier> tableMapObjects)
        {

            ActiveTabKeyVal = activeTabKeyVal;
            TableMapObjects = tableMapObjects;
            Debug.Log($"Constructor called with {tableMapObjects.Count} mapObjects");
        }
        public bool Equals(AttributeTableModel other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // List<T> does not override Equals, so two models are equal only when they share the
            // same list instance; lists with the same contents still compare unequal.
            return TableMapObjects.Equals(other.TableMapObjects);
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return Equals((AttributeTableModel)obj);
        }

    }

    /// <summary>
    /// Flat form of AttributeTableModel: the data type is stored as its ToString text and each
    /// identifier as a MapObjectIdentifierJson.
    /// </summary>
    public class AttributeTableSettingJson : ISerializable<AttributeTableModel>
    {
        public string ActiveDataType;
        public string ActiveContentType { get; set; }

        public MapObjectIdentifierJson[] rowMapObject;
        public AttributeTableSettingJson(AttributeTableModel source)
        {

            // With a null source every field stays null, and ToNiceObject would then fail on the
            // foreach over rowMapObject.
            if (source != null)
            {
                ActiveContentType = source.ActiveTabKeyVal.Value;
                ActiveDataType = source.ActiveTabKeyVal.Key.ToString();
                rowMapObject = source.TableMapObjects.Select(m => new MapObjectIdentifierJson(m)).ToArray();
            }
        }

        public AttributeTableModel ToNiceObject()
        {
            List<MapObjectIdentifier> mapObjects = new List<MapObjectIdentifier>();

            foreach (var mapObject in rowMapObject)
            {
                mapObjects.Add(mapObject.ToNiceObject());
            }

            // The data type is rebuilt from the stored text through GetDataType, so that text must
            // round-trip with the ToString written in the constructor.
            return new AttributeTableModel(new KeyValuePair<DataType, string>(ActiveDataType.GetDataType(), ActiveContentType), mapObjects);
        }
    }

    /// <summary>
    /// Stores a table as three parallel arrays: column names, one identifier per row, and each
    /// row's cell strings at the same index.
    /// </summary>
    public class TableDataJson : ISerializable<TableData>
    {
        public string[] Columns;

        public MapObjectIdentifierJson[] rowMapObject;
        public string[][] RawValues;
        public TableDataJson(TableData source)
        {
            List<MapObjectIdentifierJson> mapObjectsIdJson = new List<MapObjectIdentifierJson>();
            Columns = source.Columns.ToArray();


            foreach (var mapObject in source.Rows.Keys)
            {
                MapObjectIdentifierJson mapObjectIdJson =
                    new MapObjectIdentifierJson(new MapObjectIdentifier(mapObject));
                mapObjectsIdJson.Add(mapObjectIdJson);
            }
            rowMapObject = mapObjectsIdJson.ToArray();
            // Dictionary Keys and Values enumerate in the same order, so RawValues[i] stays
            // aligned with rowMapObject[i].
            RawValues = source.Rows.Values.Select( x=> x.ToArray()).ToArray();
        }

        public TableDataJson()
        {
        }

        public TableData ToNiceObject()
        {
            TableData tabledata = new TableData();
            for (int i = 0; i < Columns.Length; i++)
            {
                tabledata.Columns.Add(Columns[i]);
            }

            // Row i pairs the reference from rowMapObject[i] with the cells in RawValues[i], so
            // both arrays must have the same length and order; RawValues is read only up to
            // rowMapObject.Length.
            for (int i = 0; i < rowMapObject.Length; i++)
            {
                tabledata.Rows.Add(rowMapObject[i].ToNiceObject().Reference, new List<string>());
                for (int j =0; j<RawValues[i].Length; j++ )
                {
                    tabledata.Rows[rowMapObject[i].ToNiceObject().Reference].Add(RawValues[i][j]);
                }
                
            }
            return tabledata;
        }
    }

    public class DataTableManager : AbstractManager
    {
        private static DataTableManager _instance;
        public new static DataTableManager Instance => GetInstance(ref _instance);

        public WatchableList<MapObject> TableMapObjects { get; set; }
        public WatchableList<MapObject> SingleRowMapObjects { get; set; }
        public WatchableList<string> MapObjectsRawAttributes { get; set; }
        /// <summary>
        /// Map objects grouped by data type. A key is added by GetDataType the first time a type
        /// appears, and this class only adds to these lists and never removes from them.
        /// </summary>
        public Dictionary<DataType, List<MapObject>> DataTypeMapObjects = new Dictionary<DataType, List<MapObject>>();

        /// <summary>
        /// Raised once for each data type the first time it appears in TableMapObjects; Init
        /// subscribes GetMapObject to it.
        /// </summary>
        public event System.Action<DataType> NewDataType;

        /// <summary>
        /// Raised after objects are added to DataTypeMapObjects; Init points it at GetMapObjectId,
        /// which re-requests attributes for every registered type.
        /// </summary>
        private System.Action MapObjectupdated;
        private readonly Dictionary<DataType, TableData> _mapObjectTableData = new Dictionary<DataType, TableData>();
        private string[][] _rows;
        /// <summary>
        /// Carries the data type and one filtered attribute dictionary per returned record.
        /// </summary>
        public event System.Action<DataType, List<Dictionary<string, object>>> OnRawAttributeValue;
        private string[] _attributeToExclude;

        public class TableContainer 
        {
            
        }

        /// <summary>
        /// Plain holder; the constructor stores the given arrays and list as they are, without
        /// copying them.
        /// </summary>
        public class TableData
        {
            public string[] Headers;
            public string[][] Rows;
            public List<MapObject> MapObjects;

            public TableData(string[] headers, string[][] rows, List<MapObject> mapObjects)
            {
                this.Headers = headers;
                this.Rows = rows;
                this.MapObjects = mapObjects;
            }

            public TableData()
            {

            }
        }

        protected override void Init()
        {
            TableMapObjects = new WatchableList<MapObject>();
            MapObjectsRawAttributes = new WatchableList<string>();
            SingleRowMapObjects = new WatchableList<MapObject>();
            // Keys dropped from every record even when their values are scalars; the match is
            // case-sensitive.
            _attributeToExclude = new string[] { "ReferenceContentId", "id", "ContentId","ContentType", "TenantId","FileName", "_rid", "_self", "_etag", "_attachments", "_ts" };


            // Wiring order matters: a list change leads to GetDataType, then NewDataType leads to
            // GetMapObject, then MapObjectupdated leads to GetMapObjectId and the web requests.
            TableMapObjects.OnValueChanged += GetDataType;
            NewDataType += GetMapObject;
            MapObjectupdated += GetMapObjectId;
        }

        /// <summary>
        /// Example: with objects of types A, A and B, none of them registered, A is added first and
        /// a request goes out for A alone. The second A is skipped. B is added next and requests go
        /// out for A and B, so three requests in all.
        /// </summary>
        private void GetDataType()
        {
            foreach (var x in TableMapObjects)
            {
                if (!DataTypeMapObjects.ContainsKey(x.DataType))
                {
                    DataTypeMapObjects.Add(x.DataType, new List<MapObject> { });

                    NewDataType?.Invoke(x.DataType);
                }
            }
        }

        /// <summary>
        /// Every object's DataType must already be a key, or the indexer throws. Objects are
        /// appended without a duplicate check.
        /// </summary>
        public void UpdateDataTypeMapObject (List<MapObject> newMapObject)
        {
           
                foreach (var x in newMapObject)
                {
                    DataTypeMapObjects[x.DataType].Add(x);
                }

            MapObjectupdated?.Invoke();
        }

        /// <summary>
        /// Copies the table objects of the new type into its list, skipping ones already present,
        /// then starts the attribute requests.
        /// </summary>
        private void GetMapObject(DataType dataType)
        {
            foreach (var x in TableMapObjects)
            {
                if (!DataTypeMapObjects[dataType].Contains(x) && x.DataType == dataType)
                {
                    DataTypeMapObjects[dataType].Add(x);
                }
            }
            MapObjectupdated?.Invoke();
        }
        /// <summary>
        /// Sends one request per registered data type, including types whose lists are empty.
        /// </summary>
        public void GetMapObjectId()
        {
            foreach (var x in DataTypeMapObjects)
            {
                List<System.Guid> guid = new List<System.Guid>();
                // The content type and data type are taken from the last object in the list. With
                // an empty list the request goes out with an empty string, the default DataType
                // and no ids.
                string contentType = string.Empty;
                DataType dataType = default(DataType);
                foreach (var mapObject in x.Value)
                {
                    guid.Add(mapObject.ContentId);
                    contentType = mapObject.ContentType;
                    dataType = mapObject.DataType;
                }

                GetMapObjectAttribute(dataType,contentType, guid);
            }
        }
        /// <summary>
        /// The response arrives later through the callback, which captures dataType. Null or failed
        /// responses are dropped without raising anything.
        /// </summary>
        public void GetMapObjectAttribute(DataType dataType, string contentType, List<System.Guid> ids)
        {
            SessionManager.Instance.WebClient.GetRawDataItemList(
                contentType,
                ids,
                (req, res) =>
                {
                    if (res != null && res.IsSuccess)
                        OnGotRawData(res, dataType);

                });
        }

        private void OnGotRawData(HTTPResponse res, DataType dataType)
        {
            List<Dictionary<string, object>> rawAttributeList = new List<Dictionary<string, object>>();

            // Parsed in three steps: the response envelope, then its result as an array, then each
            // element as a key/value dictionary.
            var contentData = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);

            var dataRes = JsonConvert.DeserializeObject<object[]>(contentData.result.ToString());

            string referenceContentId = string.Empty;
            // If the result parses to null, OnRawAttributeValue is not raised.
            if (dataRes != null)
            {
                foreach (var x in dataRes)
                {
                    var rawValue = JsonConvert.DeserializeObject<Dictionary<string, object>>(x.ToString());
                    // Every record must contain ReferenceContentId, or the indexer throws and the
                    // remaining records are not processed.
                    referenceContentId = rawValue["ReferenceContentId"].ToString();

                    rawAttributeList.Add(GenericAttributeValue(rawValue));
                }

                //Agrega la lista diccionarios a pasarle a la capa de estilos
                OnRawAttributeValue?.Invoke(dataType, rawAttributeList);
            }
        }

        /// <summary>
        /// Se encarga de retornar solo valores de tipo atributo, para evitar los valores tipo referencia (_ts, _rids, _self,https,  etc). 
        /// Retorna, con base en los atributos de tipo valor, un diccionario con nombre atributo valor atributo
        /// Ejemplo: "_type : 'medioambiente' "
        /// </summary>
        private Dictionary<string, object> GenericAttributeValue(Dictionary<string, object> rawAttributeValue)
        {
            // Returns a new dictionary and leaves the input unchanged.
            Dictionary<string, object> returnDic = new Dictionary<string, object>();
            foreach (var x in rawAttributeValue)
            {
                // Json.NET yields long, double, string or DateTime for scalars, and JObject or
                // JArray for nested values. So for
                // {"_type":"a","size":12,"tags":[1],"on":true,"_ts":5}, only _type and size
                // survive: tags is an array, booleans and nulls fail this check, and _ts is
                // excluded.
                if (x.Value is string || x.Value is int || x.Value is long ||
                    x.Value is float || x.Value is double || x.Value is decimal ||
                    x.Value is System.DateTime)
                {
                    if (!_attributeToExclude.Contains(x.Key))
                    {
                        returnDic.Add(x.Key, x.Value);
                    }
                }
            }

            return returnDic;
        }
    }
}
