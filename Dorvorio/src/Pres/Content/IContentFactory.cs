/*
 * Registry contract that creates or returns content for an editable data source, and resolves
 * content, data sources, sublayers and map objects by Guid, data type or name.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.Content
{
    public interface IContentFactory
    {
        IEnumerable<IContent> ContentList { get; }
        /// <summary>
        /// This is a settable callback property, so assigning with = replaces any handler set
        /// earlier.
        /// </summary>
        Action<IContent> OnContentAdded { get; set; }
        /// <summary>
        /// Try-style counterpart of GetContent that reports success as a bool and passes the
        /// content in the out parameter.
        /// </summary>
        bool TryGetContent(Guid contentId, out IContent content);
        IContent GetContent(Guid contentId);
        IContent EnsureContent(IEditableDataSource source);
        IEditableDataSource GetDataSourceForContentId(Guid contentId);
        IEditableSublayer GetSubLayerForContentId(Guid contentId);
        IEditableSublayer GetSubLayerById(Guid layerId);
        MapObjectSubLayer GetMapObjectSubLayerFromId(Guid contentId);
        IEnumerable<MapObject> GetAllObjects();
        IEnumerable<MapObject> GetAllObjectsOfType(DataType dataType);
        MapObject FindMapObject(DataType dataType, string name);
        MapObject FindMapObject(Guid contentId);
    }
}
