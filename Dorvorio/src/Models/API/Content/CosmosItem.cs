using System;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// A stored (cosmos) item as a search returns it, usable wherever a map object identifier is:
    /// it finds its map object once that is loaded. The data source and sublayer holding it are
    /// filled in afterwards with SetSublayerInfo.
    /// </summary>
    public class CosmosItem : MapObjectIdentifier
    {
        public string Name => NameRef;
        public string DataSourceName { get; private set; }
        public string SublayerName { get; private set; }
        public Sprite DataSourceIcon { get; private set; }

        [JsonConstructor]
        public CosmosItem(string contentType, string contentId, string dataType, string name)
            : base(name, Guid.Parse(contentId), contentType, dataType.Parse())
        {
        }

        public void SetSublayerInfo(string dataSourceName, string sublayerName, Sprite dataSourceIcon)
        {
            DataSourceName = dataSourceName;
            SublayerName = sublayerName;
            DataSourceIcon = dataSourceIcon;
        }
    }
}
