using System;
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using Dorvorio.Core.Managers.AppManagers;
using System.Linq;

namespace Dorvorio.Pres.MapObjects.Tags
{
    /// <summary>
    /// Encapsulates a single Tag.
    /// </summary>
    public class MapObjectTag
    {
        /// <summary>
        /// The Id of the Tag.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The name of the Tag.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The description of the Tag.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The color of the Tag.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// The icon index used to represent the Tag.
        /// </summary>
        public int IconId { get; private set; }

        /// <summary>
        /// Invoked when any property of the Tag has changed.
        /// </summary>
        public Action OnChanged;

        /// <summary>
        /// A read-only collection of all Map Object elements which are currently Tagged with this Tag.
        /// </summary>
        public IEnumerable<IMapObjectIdentifier> TaggedMapObjects => _taggedMapObjects;

        /// <summary>
        /// Includes all items referenced by this Tag, including those that are not (yet) loaded.
        /// </summary>
        public readonly WatchableList<IMapObjectIdentifier> ReferencedTaggedMapObjects;

        /// <summary>
        /// While false, the list callbacks are ignored, so the constructor can fill the tag without
        /// visibility updates or OnChanged.
        /// </summary>
        private bool _isInitialized;

        private void OnAdded(IMapObjectIdentifier mapObject)
        {
            if (!_isInitialized) return;
            // Keeps each identifier at most once, as decided by its Equals.
            if(_taggedMapObjects.Contains(mapObject)) return;
           
            _taggedMapObjects.Add(mapObject);
            TaggedChange(mapObject);
        }

        private void OnRemoved(IMapObjectIdentifier mapObject)
        {
            if (!_isInitialized) return;
            // Remove returns false when the item is absent; nothing is notified then.
            if(!_taggedMapObjects.Remove(mapObject)) return;
            
            TaggedChange(mapObject);
        }

        /// <summary>
        /// Visibility is recomputed for this one object before listeners hear of the change.
        /// </summary>
        private void TaggedChange(IMapObjectIdentifier mapObject)
        {
            TagsManager.Instance.UpdateTagVisibility(mapObject);
            OnChanged?.Invoke();
        }

        /// <summary>
        /// This Tag determines the visibility of objects it has Tagged.
        /// </summary>
        public TagVisibilityControlType VisibilityControlType { get; set; }

        /// <summary>Creates a new MapObjectTag as a copy from an existing Tag.</summary>
        /// <param name="source">The tag to copy.</param>
        public MapObjectTag(MapObjectTag source)
            : this(source.Id, source.Name, source.Description, source.Color, source.IconId, source.TaggedMapObjects)
        {
        }

        /// <summary>Creates a new MapObjectTag an empty list of Tagged Objects.</summary>
        /// <param name="id">The tag id</param>
        /// <param name="name">The name</param>
        /// <param name="description">The description</param>
        /// <param name="color">The color</param>
        /// <param name="iconId">The icon index</param>
        public MapObjectTag(Guid id, string name, string description, Color color, int iconId)
            : this(id, name, description, color, iconId, Array.Empty<IMapObjectIdentifier>())
        {
        }

        private readonly List<IMapObjectIdentifier> _taggedMapObjects = new List<IMapObjectIdentifier>();


        /// <summary>Creates a new MapObjectTag with a given list of Tagged Objects.</summary>
        /// <param name="id">The tag id</param>
        /// <param name="name">The name</param>
        /// <param name="description">The description</param>
        /// <param name="color">The color</param>
        /// <param name="iconId">The icon index</param>
        /// <param name="mapObjectIdentifiers">An existing collection of Tagged Map Objects.</param>
        public MapObjectTag(Guid id, string name, string description, Color color, int iconId, IEnumerable<IMapObjectIdentifier> mapObjectIdentifiers)
        {
            Id = id;
            Name = name;
            Description = description;
            Color = color;
            IconId = iconId;

            ReferencedTaggedMapObjects = new WatchableList<IMapObjectIdentifier>(OnAdded, OnRemoved);

            // Reuses the input if it already is an array, so the source is enumerated once for
            // both the loop and AddRange.
            var mapObjectIdentifiersArray = mapObjectIdentifiers as IMapObjectIdentifier[] ?? mapObjectIdentifiers.ToArray();
            
            foreach (IMapObjectIdentifier mapObjectIdentifier in mapObjectIdentifiersArray)
            {
                // Resolved entries are watched through their MapObject. Unresolved entries must be
                // MapObjectIdentifier instances, because the cast throws otherwise; they join once
                // their object loads.
                if(mapObjectIdentifier.Reference != null)
                    ReferencedTaggedMapObjects.Add(mapObjectIdentifier.Reference);
                else
                {
                    ((MapObjectIdentifier)mapObjectIdentifier).OnReferenceAdded += AddNewlyLoadedMapObject;
                }
            }

            // The plain list holds every given identifier, loaded or not. It is filled after the
            // loop, and the flag is set last, so OnAdded never adds to it during construction.
            _taggedMapObjects.Clear();
            _taggedMapObjects.AddRange(mapObjectIdentifiersArray);
            
            _isInitialized = true;
        }

        /// <summary>Determines if a <see cref="MapObject"/> is Tagged with this tag.</summary>
        /// <param name="mapObject">The <see cref="MapObject"/> to check</param>
        /// <returns></returns>
        public bool IsTagged(MapObject mapObject)
        {
            // Matching is by object identity. The loop casts every entry to MapObject, so the list
            // is expected to hold only loaded MapObject instances.
            foreach (MapObject referencedMapObject in ReferencedTaggedMapObjects)
            {
                if (ReferenceEquals(mapObject, referencedMapObject))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Retrieves the sprite from the Tag's icon index.</summary>
        /// <returns>Sprite.</returns>
        public Sprite GetSpriteFromId()
        {
            // Throws KeyNotFoundException when IconId is not one of the indices registered in
            // TagsManager.Init.
            return TagsManager.Instance.Icons[IconId];
        }

        private void AddNewlyLoadedMapObject(MapObject mapObject)
        {
            ReferencedTaggedMapObjects.Add(mapObject);
        }

        /// <summary>Updates the Tag by its properties.</summary>
        /// <param name="newProperties">The new tag properties</param>
        public void EditTag(TagProperties newProperties)
        {
            // All four properties change before a single OnChanged is raised.
            Name = newProperties.Name;
            Description = newProperties.Description;
            IconId = newProperties.IconIndex;
            Color = newProperties.Color;
            OnChanged?.Invoke();
        }
    }
}
