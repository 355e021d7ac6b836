// Plain stand-in for the Unity engine: Object.Instantiate.
// Clones a GameObject tree: each component's serialized fields copied, references inside the tree pointed at
// the clones; Awake/OnEnable of the clones run at once when the clone is active.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            FrameLoop.Suspend(true);
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component from) CopyComponent(from, (Component)pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldSpace);
            }
            finally
            {
                FrameLoop.Suspend(false);
            }
            if (!FrameLoop.Suspended && clone.IsLive) Lifecycle.ActivateTree(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform)
            {
                _activeSelf = source._activeSelf,
                _blank = source._blank,
                _anonymous = source._anonymous,
                tag = source.tag,
                layer = source.layer
            };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                if (copy is MonoBehaviour mb) FrameLoop.RegisterBehaviour(mb);
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = CloneTree(child._gameObject, map).transform;
                childCopy._parent = go.transform;
                go.transform._children.Add(childCopy);
            }
            return go;
        }

        private static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
            CopyFields(from, to, map, 0);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Serialized.Fields(from.GetType(), true))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return array;
                case IList list when Serialized.ElementType(value.GetType()) != null:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map, depth));
                    return copy;
            }
            var type = value.GetType();
            // A struct is returned as it stands, so object references inside a serializable struct
            // keep pointing at the originals, whereas Unity's Instantiate remaps them to the
            // clones.
            if (type.IsValueType) return value;
            if (depth >= 10) return null;
            var instance = Serialized.New(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
