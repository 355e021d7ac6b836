/*
 * Keeps one content per data source and answers lookups over the contents, their layers and their
 * map objects. EnsureContent is the only place that creates or stores a content. Every lookup
 * walks the contents in the order they were added and returns the first match, or null or an empty
 * result when nothing matches. Two kinds of id are used: a layer's own ContentId (GetSubLayerById)
 * and the ids of items held inside a layer's LayerContent (GetDataSourceForContentId,
 * GetSubLayerForContentId).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.IO.DataSources;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.Content
{
    public class ContentFactory : IContentFactory
    {
        /// <summary>
        /// The contents in the order they were added. A data source's ContentId appears here at
        /// most once while EnsureContent is the only method that adds to it.
        /// </summary>
        private readonly List<IContent> _contentList = new List<IContent>();
        public IEnumerable<IContent> ContentList => _contentList;
        /// <summary>
        /// Raised only when EnsureContent creates a content. It is not raised when an existing
        /// content is returned.
        /// </summary>
        public Action<IContent> OnContentAdded { get; set; }

        public ContentFactory()
        { }

        /// <summary>
        /// If a content with this ContentId already exists, it is returned unchanged. Otherwise a
        /// MapObjectContent is built from the source's Name and a loader for the source, then
        /// stored, then announced. Repeated calls with the same source give back the same instance.
        /// </summary>
        public IContent EnsureContent(IEditableDataSource source)
        {
            IContent content = ContentList.FirstOrDefault(c => c.ContentId.Equals(source.ContentId));

            if (content == null)
            {
                content = new MapObjectContent(source.Name, new DataSourceLoader(source));
                _contentList.Add(content);

                OnContentAdded?.Invoke(content);
            }

            return content;
        }

        /// <summary>
        /// Compares against each loaded layer's own ContentId, not against the items the layer
        /// holds. GetSubLayerForContentId does the item lookup.
        /// </summary>
        public IEditableSublayer GetSubLayerById(Guid layerId)
        {
            foreach (IContent content in _contentList)
            {
                foreach (IEditableSublayer layer in content.LoadedLayers)
                {
                    if (layer.ContentId.Equals(layerId))
                        return layer;
                }
            }

            return null;
        }

        /// <summary>
        /// Every content that has a layer is searched in order; the first content whose child layers
        /// contain the id decides the result. Contents without a layer are logged and skipped.
        /// </summary>
        public MapObjectSubLayer GetMapObjectSubLayerFromId(Guid contentId)
        {
            foreach (IContent content in ContentList)
            {
                if (content.Layer != null)
                {
                    var match = content.Layer.ChildLayers
                        .FirstOrDefault(x => x.ContentId.Equals(contentId));
                    // The first child with the id ends the search. If that child is not a
                    // MapObjectSubLayer, the cast gives null even when a later content holds a
                    // matching MapObjectSubLayer.
                    if (match != null)
                        return match as MapObjectSubLayer;
                    continue;
                }

                Debug.LogError("Content " + content.ContentName + " has no layer either it is deleted or not loaded.");
            }

            return null;
        }

        public IEnumerable<MapObject> GetAllObjects()
        {
            // Contents with no layer or no child layers add nothing. Only child layers that are
            // MapObjectSubLayer add their objects. The result is lazy, so it reflects the list at
            // the time it is enumerated.
            return ContentList?.SelectMany(c => c?.Layer?.ChildLayers?.OfType<MapObjectSubLayer>().SelectMany(l => l?.MapObjects) ?? Enumerable.Empty<MapObject>());
        }

        public IEnumerable<MapObject> GetAllObjectsOfType(DataType dataType)
        {
            // Contents without a layer are skipped, and the Cast throws if a child layer of the
            // requested type is not a MapObjectSubLayer.
            return ContentList.Where(c => c.Layer != null).SelectMany(c => c.Layer.ChildLayers.Where(l => l.DataType == dataType)
                .Cast<MapObjectSubLayer>()).SelectMany(l => l.MapObjects);
        }

        public MapObject FindMapObject(DataType dataType, string name)
        {
            return GetAllObjectsOfType(dataType).FirstOrDefault(m => m.Name == name);
        }

        public MapObject FindMapObject(Guid contentId)
        {
            // Searches every object in every content, in content order, and returns the first
            // object whose ContentId equals the id.
            return GetAllObjects().FirstOrDefault(x => x.ContentId.Equals(contentId));
        }

        public bool TryGetContent(Guid contentId, out IContent content)
        {
            // Wraps GetContent in the usual Try pattern. On false, the out value is null.
            content = GetContent(contentId);
            return content != null;
        }

        /// <summary>
        /// Finds the first loaded layer, in content order, whose LayerContent holds the id. It
        /// returns that layer's owning content's data source, not the layer itself.
        /// </summary>
        public IEditableDataSource GetDataSourceForContentId(Guid contentId)
        {
            foreach (IContent content in _contentList)
            {
                foreach (IEditableSublayer layer in content.LoadedLayers)
                {
                    if (layer.LayerContent.Contains(contentId))
                        return content.GetDataSource();
                }
            }

            return null;
        }

        public IEditableSublayer GetSubLayerForContentId(Guid contentId)
        {
            foreach (IContent content in _contentList)
            {
                foreach (IEditableSublayer layer in content.LoadedLayers)
                {
                    if (layer.LayerContent.Contains(contentId))
                        return layer;
                }
            }

            return null;
        }

        public IContent GetContent(Guid contentId)
        {
            return ContentList.FirstOrDefault(x => x.ContentId.Equals(contentId));
        }

        private Exception BadDataSourceException(IDataSourceLoader dataSourceLoader)
        {
            return new ArgumentException($"Unknown or invalid data source format provided. Format: {dataSourceLoader}.");
        }
    }
}
