using System;
using System.Collections.Generic;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Theme;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Startup;
using Sirenix.Utilities;
using Dorvorio.Pres.MonoBehaviours.Map;

namespace Dorvorio.Pres.MapObjects.Tags
{
    /// <summary>
    /// A manager to keep track of Tag Object Collections and enable interaction with Tags.
    /// </summary>
    public class TagsManager : AbstractManager
    {
        /// <summary>
        /// The Icons available for Tagging through UI.<br></br>
        /// Dictionary Key is an assigned unique index. Value is the Sprite
        /// used in the icon.
        /// </summary>
        public Dictionary<int, Sprite> Icons { get; private set; }

        /// <summary>
        /// All of the tags.
        /// </summary>
        public readonly List<MapObjectTag> Tags = new List<MapObjectTag>();

        /// <summary>
        /// The mode the (!) Exclusive Visibility (!) works - this chooses that
        /// all except Tag-visible <see cref="MapObject"/>s hidden, or all taggedd
        /// <see cref="MapObject"/>s being hidden.
        /// </summary>
        public bool ExclusiveTagVisibilityOn => false;

        /// <summary>
        /// Invoked when any property of any Tag changes.
        /// </summary>
        public Action OnTagsUpdate;

        /// <summary>
        /// Invoked when a Tag was added.
        /// </summary>
        public Action<MapObjectTag> OnTagAdded;

        /// <summary>
        /// Invoked when a Tag was removed.
        /// </summary>
        public Action<MapObjectTag> OnTagRemoved;

        /// <summary>
        /// Invoked when a <see cref="MapObject"/> is Tagged with a Tag.
        /// Provides the tagged <see cref="MapObject"/>
        /// </summary>
        public Action<MapObject> OnTagged;

        /// <summary>
        /// Invoked when a <see cref="MapObject"/> is untagged
        /// </summary>
        public Action<MapObject> OnUnTagged;

        private MapObjectTag _activeTag;
        /// <summary>
        /// The current 'drag paint' active tag. When an object is hovered while holding right-click
        /// it will be (un)tagged by this given tag.
        /// </summary>
        public Action<MapObjectTag> OnActiveTagChange;

        /// <summary>
        /// Invoked when the usage of Tag Visibility changes.
        /// Intended for <see cref="MapView"/>, for temporary overrides.
        /// </summary>
        public Action<MapObjectTag> OnTagVisibilityChanged;

        /// <summary>
        /// The type of tag visibility control the <see cref="TagsManager"/> is applying to
        /// <see cref="MapObject"/>s.
        /// </summary>
        public readonly SWatchable<TagVisibilityControlType> VisibilityType =
            new SWatchable<TagVisibilityControlType>();

        private static TagsManager _instance;
        private bool _pauseTagSaving;
        private IDataSettings _dataSettings;
        /// <summary>
        /// Static and shared: GetTags returns this same list and clears it on the next call.
        /// Callers must copy the result before calling GetTags again, including through IsTagged,
        /// TagMapObject or UnTagMapObject.
        /// </summary>
        private static List<MapObjectTag> _tagCache = new List<MapObjectTag>();

        /// <summary>Singleton instance of the <see cref="TagsManager"/>.</summary>
        public static TagsManager Instance => GetInstance(ref _instance);

        /// <inheritdoc />
        protected override void Init()
        {
            _dataSettings = ApplicationSettings.DataSettings;
            // Saving stays paused while Init loads tags or creates the default one. SaveTags
            // reschedules itself instead of writing while paused.
            _pauseTagSaving = true;

            Icons = new Dictionary<int, Sprite>();

            var set = ApplicationSettings.Theme.UiStyle.UiIcons;
            // The array position becomes the icon index, and saved tags store that index.
            // Reordering these entries changes the icon of existing tags; index 0 is Star.
            Sprite[] sprites = new[]
            {
                set.Star,
                set.Heart,
                set.Circle,
                set.Square,
                set.TiltedSquare,
                set.Triangle,
                set.ThumbsUp,
                set.ThumbsDown,
                set.Trash,
                set.NotVisible
            };

            for (int i = 0; i < sprites.Length; i++)
            {
                Icons.Add(i, sprites[i]);
            }

            // Missing saved tags leave the list empty, so the default tag below is created.
            if (_dataSettings.MapObjectTags != null)
                LoadTags(_dataSettings.MapObjectTags);

            if (!Tags.Any())
            {
                NewTag("Star", "Default tag", 0, Color.yellow);
            }

            // Never null here, since at least one tag exists after the check above.
            SetActiveTag(Tags.FirstOrDefault());

            // Both subscriptions are added after loading. The OnTagsUpdate raised during Init
            // therefore never schedules a save.
            Singleton<ContentManager>.Instance.OnMapObjectCollectionChanged += UpdateAllTagsReferences;
            OnTagsUpdate += DirtySaveTags;
            _pauseTagSaving = false;
        }

        private void LoadTags(MapObjectTag[] tags)
        {
            foreach (MapObjectTag mapObjectTag in tags)
            {
                LoadTag(mapObjectTag);
            }
            OnTagsUpdate?.Invoke();
        }

        private void LoadTag(MapObjectTag source)
        {
            // Each saved tag is rebuilt as a new instance with the same Id. Its identifiers
            // resolve or wait for their objects as they load.
            var tag = new MapObjectTag(source);
            RegisterTag(tag);
        }

        /// <summary>Creates a new tag with a given set of <see cref="TagProperties"/>/</summary>
        /// <param name="tagProperties">The Tag's properties</param>
        /// <returns>The created tag.</returns>
        public MapObjectTag NewTag(TagProperties tagProperties)
        {
            return NewTag(tagProperties.Name, tagProperties.Description, tagProperties.IconIndex, tagProperties.Color);
        }

        /// <summary>Creates a new tag based on given properties.</summary>
        /// <param name="tagName">Tag name</param>
        /// <param name="description">Tag descripiton</param>
        /// <param name="spriteId">The Icon index</param>
        /// <param name="color">The Tag color</param>
        /// <returns>The created tag.</returns>
        public MapObjectTag NewTag(string tagName, string description, int spriteId, Color color)
        {
            var mapObjectTag = new MapObjectTag(Guid.NewGuid(), tagName, description, color, spriteId);

            RegisterTag(mapObjectTag);
            OnTagsUpdate?.Invoke();
            OnTagAdded?.Invoke(mapObjectTag);

            return mapObjectTag;
        }

        /// <summary>Registry a Tag object with the Tags Manager.</summary>
        /// <param name="tag">The tag to register.</param>
        private void RegisterTag(MapObjectTag tag)
        {
            Tags.Add(tag);
            // Any edit to a registered tag raises OnTagsUpdate, which schedules a save.
            tag.OnChanged += () => OnTagsUpdate?.Invoke();
        }

        /// <summary>Removes and entire Tag, including all Tag references.</summary>
        /// <param name="tag">The tag to remove.</param>
        public void DeleteTag(MapObjectTag tag)
        {
            for (int i = tag.ReferencedTaggedMapObjects.Count() - 1; i >= 0; i--)
            {
                var t = tag.ReferencedTaggedMapObjects.ElementAt(i);
                UnTagMapObject(tag, t);
            }

            // Listeners are notified while the tag is still in Tags.
            OnTagRemoved?.Invoke(tag);
            Tags.Remove(tag);
            // The active tag moves to the first remaining tag. With none left it is only cleared,
            // since OnActiveTagChange listeners expect a tag.
            if (ReferenceEquals(_activeTag, tag))
            {
                if (Tags.Any())
                    SetActiveTag(Tags.First());
                else
                    _activeTag = null;
            }
            OnTagsUpdate?.Invoke();
        }

        private void DirtySaveTags()
        {
            // Saves go through a 5 second timer keyed by this id rather than writing immediately.
            InputHandler.Instance.CallTimerId("save-tags-prefs", 5f, SaveTags);
        }

        private void SaveTags()
        {
            if (_pauseTagSaving)
            {
                DirtySaveTags();
                return;
            }
            // Stores a snapshot array, so later changes to Tags need another save.
            _dataSettings.MapObjectTags = Tags.ToArray();
        }

        /// <summary>Sets the active 'drag-paint' tag.</summary>
        /// <param name="tag">The tag to set as the active one.</param>
        public void SetActiveTag(MapObjectTag tag)
        {
            _activeTag = tag;
            OnActiveTagChange?.Invoke(tag);
        }

        /// <summary>Toggles a Tag for a Map Object with the current active tag.</summary>
        /// <param name="mapObject">The map object to tag or untag.</param>
        public void ToggleTagged(MapObject mapObject)
        {
            if (_activeTag == null) return;
            ToggleTagged(_activeTag, mapObject);
        }

        /// <summary>Tags a map object with a given tag.</summary>
        /// <param name="tag">The tag to use.</param>
        /// <param name="mapObject">The map object to tag.</param>
        public void TagMapObject(MapObjectTag tag, MapObject mapObject)
        {
            // Duplicate check by object identity, through the shared GetTags list.
            foreach (MapObjectTag lookTag in GetTags(mapObject))
            {
                if (ReferenceEquals(lookTag, tag))
                {
                    Debug.Log($"Can't tag, '{mapObject.Name}' is already tagged with {tag.Name}");
                    return;
                }
            }

            tag.ReferencedTaggedMapObjects.Add(mapObject);
            OnTagged?.Invoke(mapObject);
            OnTagsUpdate?.Invoke();
        }

        /// <summary>Untags a map object from a given tag.</summary>
        /// <param name="tag">The tag to use.</param>
        /// <param name="mapObject">The map object to untag.</param>
        public void UnTagMapObject(MapObjectTag tag, IMapObjectIdentifier mapObject)
        {
            // Membership is by reference identity with the stored entries, so the same instance
            // that was tagged must be passed.
            bool isTaggedWithTheTag = false;
            foreach (MapObjectTag lookTag in GetTags(mapObject))
            {
                if (ReferenceEquals(lookTag, tag))
                {
                    isTaggedWithTheTag = true;
                    break;
                }
            }

            if (!isTaggedWithTheTag)
            {
                Debug.Log($"Can't untag, '{mapObject.NameRef}' is not tagged with {tag.Name}");
                return;
            }

            tag.ReferencedTaggedMapObjects.Remove(mapObject);
            // Reference can be null for an unresolved identifier, so listeners may receive null.
            OnUnTagged?.Invoke(mapObject.Reference);
            OnTagsUpdate?.Invoke();
        }

        /// <summary>Toggles the tagged state of a given <see cref="MapObject"/> based on a given tag.</summary>
        /// <param name="tag">The tag to use.</param>
        /// <param name="mapObject">The map object to toggle tagged state for.</param>
        public void ToggleTagged(MapObjectTag tag, MapObject mapObject)
        {
            if (tag.ReferencedTaggedMapObjects.Contains(mapObject))
            {
                UnTagMapObject(tag, mapObject);
            }
            else
            {
                TagMapObject(tag, mapObject);
            }
        }
        
        /// <summary>Retrieves all the tags the given <see cref="MapObject"/> is tagged with.</summary>
        /// <param name="mapObject">The map object to look for.</param>
        /// <returns>All the tags the given <see cref="MapObject"/> is tagged with.</returns>
        public List<MapObjectTag> GetTags(IMapObjectIdentifier mapObject)
        {
            // Clears the shared static list; results from an earlier call are overwritten.
            if(_tagCache.Count > 0)
                _tagCache.Clear();

            foreach (MapObjectTag mapObjectTag in Tags)
            {
                // Each entry is cast to MapObject by the foreach.
                foreach (MapObject referencedMapObject in mapObjectTag.ReferencedTaggedMapObjects)
                {
                    if (ReferenceEquals(mapObject, referencedMapObject))
                    {
                        _tagCache.Add(mapObjectTag);
                        break;
                    }
                }
            }
            return _tagCache;
        }

        /// <summary>Determines if a given map object is tagged with any existing tag.</summary>
        /// <param name="mapObject">The map object to check.</param>
        /// <returns></returns>
        public bool IsTagged(MapObject mapObject)
        {
            return GetTags(mapObject).IsNullOrEmpty() == false;
        }

        private bool IsTagged(IEnumerable<MapObjectTag> tags, MapObject mapObject)
        {
            foreach (MapObjectTag mapObjectTag in tags)
            {
                if (mapObjectTag.IsTagged(mapObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to tag the currently hovered map object with the current tag.
        /// </summary>
        public void TryTaggedHoveredMapObject()
        {
            // No-op when nothing is hovered; otherwise uses the active tag.
            var mapObject = InputHandler.TopHoveredMapObject;
            if (mapObject != null)
            {
                ToggleTagged(mapObject);
            }
        }

        private void UpdateAllTagsReferences()
        {
            OnTagsUpdate?.Invoke();
        }
        
        /// <summary>
        /// Sets the current Tag Visibility Control Type to use.
        /// </summary>
        /// <param name="type">The type to set to</param>
        public void SetTagVisibility(TagVisibilityControlType type)
        {
            // Skips the full refresh over all loaded objects when the type is unchanged.
            if (VisibilityType.Value == type) return;
            VisibilityType.Value = type;
            RefreshTagVisibility();
        }

        /// <summary>
        /// Refreshes all Map Objects Tag Visibility override status.
        /// </summary>
        public void RefreshTagVisibility()
        {
            foreach (var mapObject in Singleton<ContentManager>.Instance.AllLoadedMapObjects)
            {
                UpdateTagVisibility(mapObject.Reference);
            }
        }

        /// <summary>
        /// Updates a given Map Objects Tag Visibility override status.
        /// </summary>
        public void UpdateTagVisibility(IMapObjectIdentifier mapObject)
        {
            // Unresolved identifiers have nothing to show or hide, so they are skipped.
            if (mapObject.Reference == null) return;

            mapObject.Reference.SetActiveByTags(() =>
            {
                switch (VisibilityType.Value)
                {
                // With control off, the override is cleared and the callback returns false.
                case TagVisibilityControlType.None:
                    SetMapObjectOverrideState(mapObject.Reference, MapObject.OverrideStateType.None);
                    return false;
                case TagVisibilityControlType.ExclusivelyVisible:
                    // Only tags whose own control type equals the manager's current type are
                    // considered. The Secondary override is set whether or not the object is
                    // tagged.
                    var exclusiveVisible = IsTagged(
                        Tags.Where(t => t.VisibilityControlType == VisibilityType),
                        mapObject.Reference);
                    SetMapObjectOverrideState(mapObject.Reference, MapObject.OverrideStateType.Secondary);
                    return exclusiveVisible;
                case TagVisibilityControlType.Hidden:
                    // Objects carrying no Hidden-mode tag get the Hidden override; tagged ones get
                    // None.
                    var hidden = !IsTagged(Tags.Where(t => t.VisibilityControlType == VisibilityType),
                        mapObject.Reference);
                    SetMapObjectOverrideState(mapObject.Reference,
                        hidden ? MapObject.OverrideStateType.Hidden : MapObject.OverrideStateType.None);
                    return hidden;
                default:
                    // Reached only for enum values outside the three handled cases.
                    throw new ArgumentOutOfRangeException(nameof(VisibilityType), VisibilityType, null);
                }
            });
        }

        private static void SetMapObjectOverrideState(MapObject mapObject, MapObject.OverrideStateType setOverride)
        {
            // A Custom override is never replaced by tag visibility.
            if (mapObject.GetOverrideState == MapObject.OverrideStateType.Custom) return;
            
            mapObject.RefreshOverrideState(setOverride);
        }
    }
}
