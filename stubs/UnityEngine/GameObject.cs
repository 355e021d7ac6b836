// Plain stand-in for the Unity engine: UnityEngine.GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        /// <summary>True for a prefab asset made by the scene-loading fill: outside the scene, no lifecycle.</summary>
        internal bool _asset;

        /// <summary>True for an object made by the scene-loading fill (and its clones): it stands for an editor-made
        /// object whose content is not written, so it has the children asked for by index (Transform.GetChild) and
        /// the engine components looked for (GetComponent; GetComponentInChildren, on a new child).</summary>
        internal bool _blank;

        /// <summary>A blank child made only because the code asked for it: whatever it is asked to carry, it carries
        /// (with its fields filled, as the editor-made part it stands for).</summary>
        internal bool _anonymous;

        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            FrameLoop.Register(this);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);

        /// <summary>Part of the running scene (not a prefab asset, not destroyed).</summary>
        internal bool IsLive => !_destroyed && !_transform.root._gameObject._asset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Lifecycle.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: cannot add {type.Name} to {name}");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed == null) continue;
                    if (needed == typeof(RectTransform)) MakeRectTransform();
                    else if (GetComponent(needed) == null && !needed.IsAbstract) AddComponent(needed);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) return MakeRectTransform();
                return _transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour mb) Lifecycle.Added(mb);
            return component;
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
        }

        /// <summary>Unity turns the Transform into a RectTransform when a UI component needs one.</summary>
        internal RectTransform MakeRectTransform()
        {
            if (_transform is RectTransform rt) return rt;
            var old = _transform;
            rt = new RectTransform { _gameObject = this };
            rt._localPosition = old._localPosition;
            rt._localRotation = old._localRotation;
            rt._localScale = old._localScale;
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (var child in old._children)
            {
                child._parent = rt;
                rt._children.Add(child);
            }
            _components[_components.IndexOf(old)] = rt;
            _transform = rt;
            old._destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed) return t;
            }
            return _blank && BlankComponent(typeof(T)) is T added ? added : default;
        }

        public Component GetComponent(Type type) =>
            _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c)) ?? (_blank ? BlankComponent(type) : null);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponents<T>().FirstOrDefault();
            return component != null;
        }

        /// <summary>A blank object (see _blank) has the engine components (image, canvas, event trigger, layout…) the
        /// code looks for; controls and texts, which make an object what it is, only when the fill gave them.</summary>
        private Component BlankComponent(Type type)
        {
            // The graphic of a UI object, asked for as such, is its image.
            if (type.IsAbstract && typeof(UI.Graphic).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(UI.Image))) type = typeof(UI.Image);
            if (_anonymous) return typeof(Component).IsAssignableFrom(type) ? SceneFill.BlankPart(this, type) : null;
            type = EngineType(type);
            if (type == null || typeof(UI.Selectable).IsAssignableFrom(type) || (typeof(UI.Graphic).IsAssignableFrom(type) && type != typeof(UI.Image)))
            {
                return null;
            }
            return AddComponent(type);
        }

        /// <summary>The concrete engine component (Unity or TextMeshPro) to add for a type looked for, or null.</summary>
        private static Type EngineType(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.Namespace == null
                || !(type.Namespace.StartsWith("UnityEngine") || type.Namespace == "TMPro")) return null;
            return type.IsAbstract ? SceneFill.ConcreteTypes(type).FirstOrDefault() : type;
        }

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = InChildren<T>(includeInactive).FirstOrDefault();
            if (found != null || !_blank || !activeInHierarchy && !includeInactive || !typeof(Component).IsAssignableFrom(typeof(T))) return found;
            // A blank object has the part looked for (a label, an icon…) on a child.
            var child = new GameObject("GameObject", _transform is RectTransform) { _blank = true, _anonymous = true };
            child._transform.SetParent(_transform, false);
            return child.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren<T>(includeInactive).ToArray();

        public T GetComponentInParent<T>(bool includeInactive) => InParents<T>(includeInactive).FirstOrDefault();

        private IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var t in GetComponents<T>()) yield return t;
            foreach (var child in _transform._children.ToArray())
            {
                foreach (var t in child._gameObject.InChildren<T>(includeInactive)) yield return t;
            }
        }

        private IEnumerable<T> InParents<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy) continue;
                foreach (var c in t._gameObject.GetComponents<T>()) yield return c;
            }
        }

        /// <summary>An active scene object by name, or by path ("A/B") from a root.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                var first = path.Split('/')[0];
                foreach (var root in FrameLoop.SceneObjects().Where(g => g._transform._parent == null && g.name == first))
                {
                    var found = root._transform.Find(path.Substring(first.Length).TrimStart('/'));
                    if (found != null && found._gameObject.activeInHierarchy) return found._gameObject;
                }
                return null;
            }
            return FrameLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }

    public enum PrimitiveType
    {
        Sphere
    }
}
