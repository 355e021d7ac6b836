/*
 * Visibility control modes, plus a struct that pairs an overall mode with a per-tag mode
 * dictionary, which is null in a default struct.
 */
using System.Collections.Generic;

namespace Dorvorio.Pres.MapObjects.Tags
{
    public enum TagVisibilityControlType
    {
        None,
        ExclusivelyVisible,
        Hidden,
        ActiveTags
    }

    public struct TagVisibilitySettings
    {
        public Dictionary<MapObjectTag, TagVisibilityControlType> VisibilitySettingsByTag;
        public TagVisibilityControlType VisibilityType;
    }
}
