using System;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    /// <summary>
    /// Holds the scene root that free map labels are placed under and lets the labels of map
    /// objects be re-checked all at once, e.g. after an animated camera move.
    /// </summary>
    public static class MapObjectLabelManager
    {
        private static Transform _parent;

        public static event Action OnDirtyAll;

        /// <summary>Created on first use.</summary>
        public static Transform Parent => _parent ? _parent : _parent = new GameObject("MapObjectLabels").transform;

        public static void DirtyAll() => OnDirtyAll?.Invoke();
    }
}
