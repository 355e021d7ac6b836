// Plain stand-in for the Unity engine: the scene-loading fill that stands in for scene and prefab assets.
// On the objects placed in a scene load and on every prefab
// they reach, serialized fields still empty get what a scene would assign:
// - a component, GameObject or Transform field: a child GameObject named after the field carrying that component and
//   the program's components, graphics and selectables the code gets from it (GetComponent on the field or a copy of it, or a component
//   on its own object, in a method that does not add it; read from the IL, CodeUse.cs); a control (graphic or
//   selectable) of a UI object, and an object whose parent the code shows or hides (….parent.gameObject), sits in a
//   row of its own, "<field>Row", as editor layouts place it; but where the code gets a T from child N of the object
//   (GetChild(N).GetComponent<T>() on the field, a copy of it or its own object), its first own part carrying a T is child N;
//   a part in a [Header] group headed by a …Container or …Content transform the code shows or hides (….gameObject.SetActive)
//   sits in that transform's object, after the children the code reads of it by index (GetChild(0): after child 0);
//   toggles of a class the code switches on (isOn = true), two or more, and never to another value, are in one ToggleGroup
//   on their owner (the code turns on one of them); a part in its owner's object whose class's code stretches its own
//   object over its parent (a block of a layout by anchors, CodeUse.Stretched) is stretched over its parent (anchors 0
//   and 1, no offsets);
// - the same where the field's name says Prefab (unless the code only calls members on it, never instantiating or
//   returning it: then it is a part of the scene) or a ...Container class outside a UI holds it: a blank prefab
//   (outside the scene);
// - an array or list of components: one element per concrete type it can hold (at least two, or as many as the children
//   the code reads by index from its object: GetChild(2), three), by the same rule; one whose elements the code tells
//   apart by name (compares an element's name with string constants): one per name;
// - sprites, textures, materials, fonts and ScriptableObjects: blank instances (an array of them: one);
// - the program's plain [Serializable] classes and structs: a new instance (its fields filled the same way); an array or
//   list of them: as many as the code reads by a constant index (tabs[2]: three, CodeUse.Reach), each one's objects
//   under a child "<field>_<i>"; strings ""; other arrays and lists, and lists the code adds to itself (field.Add), empty.
// A scriptable object set by hand has its own empty fields filled. A type already on the path is not filled
// again. One scene load makes one blank prefab (and one scriptable object) per type, shared by the fields that
// ask for it, as a scene shares its prefab assets. Objects the fill makes are blank: they have the children the
// code asks for by index and the engine components it looks for (GameObject._blank); those for the stand-ins' inner
// fields (a toggle's graphic…) stand for a control's unnamed children and carry whatever is asked of them. Objects
// made at run time get nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneFill
    {
        private static readonly Dictionary<Type, Type[]> ConcreteCache = new Dictionary<Type, Type[]>();
        private static readonly Dictionary<Type, Object> Assets = new Dictionary<Type, Object>();
        private static readonly Dictionary<GameObject, (int Index, Type Part)> Asked = new Dictionary<GameObject, (int, Type)>();
        private static readonly Dictionary<GameObject, int> Reached = new Dictionary<GameObject, int>();

        internal static void Fill(IList<GameObject> placed)
        {
            var path = new List<Type>();
            Assets.Clear();
            try
            {
                foreach (var go in placed)
                {
                    FillComponents(go, path);
                }
            }
            finally
            {
                Assets.Clear();
                Asked.Clear();
                Reached.Clear();
            }
        }

        private static void FillComponents(GameObject go, List<Type> path)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Transform || path.Contains(c.GetType())) continue;
                path.Add(c.GetType());
                FillFields(c, go, path);
                path.RemoveAt(path.Count - 1);
            }
        }

        /// <summary>Fills the empty serialized fields of a component, scriptable object or plain class.</summary>
        private static void FillFields(object target, GameObject owner, List<Type> path)
        {
            // A ...Container holding prefabs is an asset registry; one inside a UI (a modals or popups container) is not.
            var registry = owner == null || !(owner.transform is RectTransform);
            var container = registry && target.GetType().Name.EndsWith("Container");
            foreach (var f in Serialized.Fields(target.GetType(), false))
            {
                var type = f.FieldType;
                var current = f.GetValue(target);
                var prefab = owner == null || container || registry && f.DeclaringType.Name.EndsWith("Container")
                             || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && !CodeUse.InPlace(f);
                var element = Serialized.ElementType(type);
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (!Object.IsNull(current as Object))
                    {
                        Complete(current, path);
                        continue;
                    }
                    var value = Make(type, null, f.Name, owner, prefab, path, f);
                    if (value != null) f.SetValue(target, value);
                }
                else if (element != null)
                {
                    if (current is IList list && list.Count > 0)
                    {
                        foreach (var item in list) Complete(item, path);
                        continue;
                    }
                    if (CodeUse.Added(f))
                    {
                        if (current == null) f.SetValue(target, ToCollection(type, element, new List<object>()));
                        continue;
                    }
                    var items = new List<object>();
                    if (IsHolder(element))
                    {
                        var types = element == typeof(GameObject) || typeof(Transform).IsAssignableFrom(element)
                            ? new[] { element }
                            : ConcreteTypes(element).Where(t => !path.Contains(t)).ToArray();
                        // Elements the code tells apart by name (CodeUse.Names) carry those names, one each.
                        var names = types.Length == 1 ? CodeUse.Names(f) : new List<string>();
                        foreach (var (t, name) in names.Count > 0 ? names.Select(n => (types[0], n)) : types.Select(t => (t, types.Length == 1 ? f.Name : f.Name + "_" + t.Name)))
                        {
                            var item = Make(element, t, name, owner, prefab, path, f);
                            if (item != null) items.Add(item);
                        }
                        // An array in a prefab holds several objects (one would be a plain field): a second one, or as
                        // many as the children the code reads by index from its object (GetChild(2): three).
                        var count = Math.Max(2, owner != null && Reached.TryGetValue(owner, out var reached) ? reached : 0);
                        while (types.Length == 1 && items.Count > 0 && items.Count < count && names.Count == 0)
                        {
                            var item = Make(element, types[0], f.Name + "_" + items.Count, owner, prefab, path, f);
                            if (item == null) break;
                            items.Add(item);
                        }
                    }
                    else if (typeof(Object).IsAssignableFrom(element))
                    {
                        var item = Make(element, null, f.Name, owner, prefab, path, f);
                        if (item != null) items.Add(item);
                    }
                    else if (Serialized.IsPlain(element) && !path.Contains(element))
                    {
                        // As many as the code reads by a constant index (CodeUse.Reach), each one's objects under a child of its own.
                        path.Add(element);
                        for (int i = 0, reach = CodeUse.Reach(f); i < reach; i++)
                        {
                            var under = owner == null ? null : new GameObject(f.Name + "_" + i, owner.transform is RectTransform) { _blank = true };
                            under?.transform.SetParent(owner.transform, false);
                            items.Add(Serialized.New(element));
                            FillFields(items[i], under, path);
                        }
                        path.RemoveAt(path.Count - 1);
                    }
                    if (current == null || items.Count > 0) f.SetValue(target, ToCollection(type, element, items));
                }
                else if (type == typeof(string))
                {
                    if (current == null) f.SetValue(target, "");
                }
                else if (Serialized.IsPlain(type) && !path.Contains(type))
                {
                    current = current ?? Serialized.New(type);
                    path.Add(type);
                    FillFields(current, owner, path);
                    path.RemoveAt(path.Count - 1);
                    // A struct is filled as a boxed copy: set it back.
                    f.SetValue(target, current);
                }
            }
        }

        /// <summary>A scriptable object set by hand stands for a whole asset: its empty fields are filled too.</summary>
        private static void Complete(object value, List<Type> path)
        {
            if (!(value is ScriptableObject asset) || Object.IsNull(asset) || path.Contains(asset.GetType())) return;
            path.Add(asset.GetType());
            FillFields(asset, null, path);
            path.RemoveAt(path.Count - 1);
        }

        private static bool IsHolder(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        private static object ToCollection(Type type, Type element, List<object> items)
        {
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (var item in items) list.Add(item);
            return list;
        }

        /// <summary>The value for one engine-object field; concrete is the component type to use (null: pick one).</summary>
        private static Object Make(Type type, Type concrete, string name, GameObject owner, bool prefab, List<Type> path, FieldInfo field)
        {
            if (type == typeof(GameObject)) return Holder(name, owner, prefab, null, field, path);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var go = Holder(name, owner, prefab, null, field, path);
                if (type == typeof(RectTransform)) go.MakeRectTransform();
                return go.transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                concrete = concrete ?? ConcreteTypes(type).FirstOrDefault();
                if (concrete == null || path.Contains(concrete)) return null;
                // A prefab whose field the code asks parts of (CodeUse.Parts) is an asset of its own.
                var own = prefab && CodeUse.Parts(field).Any();
                if (prefab && !own && Assets.TryGetValue(concrete, out var shared)) return shared;
                if (!prefab && owner != null)
                {
                    var existing = (owner.transform.Find(name) ?? owner.transform.Find(name + "Row/" + name))?._gameObject.GetComponent(concrete);
                    if (existing != null) return existing;
                }
                var holder = Holder(name, owner, prefab, concrete, field, path);
                var component = holder.GetComponent(concrete);
                // Toggles the code turns on one of (CodeUse.Grouped) are in one group on their owner, as the scene groups them.
                if (component is UI.Toggle toggle && owner != null && CodeUse.Grouped(field)) toggle.m_Group = owner.GetComponent<UI.ToggleGroup>() ?? owner.AddComponent<UI.ToggleGroup>();
                if (prefab && !own) Assets[concrete] = component;
                FillComponents(holder, path);
                return component;
            }
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)).Named(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1).Named(name);
            if (type == typeof(Material)) return new Material((Shader)null).Named(name);
            if (type == typeof(Font)) return new Font().Named(name);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                concrete = ConcreteTypes(type).FirstOrDefault();
                if (concrete == null || path.Contains(concrete)) return null;
                if (Assets.TryGetValue(concrete, out var shared)) return shared;
                var asset = ScriptableObject.CreateInstance(concrete);
                asset.name = name;
                Assets[concrete] = asset;
                path.Add(concrete);
                FillFields(asset, null, path);
                path.RemoveAt(path.Count - 1);
                return asset;
            }
            return null;
        }

        private static T Named<T>(this T obj, string name) where T : Object
        {
            obj.name = name;
            return obj;
        }

        /// <summary>A child of the owner named after the field, or a blank prefab outside the scene, carrying the
        /// component (if any) and the parts the code gets from it (CodeUse.Parts).</summary>
        private static GameObject Holder(string name, GameObject owner, bool prefab, Type component, FieldInfo field, List<Type> path)
        {
            // The project's own fields are laid out as in the editor (see Row); the stand-ins' inner ones stand for a
            // control's unnamed parts (background, checkmark, label…), which carry what is asked of them.
            var own = field.DeclaringType.Assembly != Serialized.Engine;
            var rect = (owner != null && owner.transform is RectTransform) || component == typeof(RectTransform) || HoldsUi(component);
            var go = new GameObject(name, rect) { _blank = true, _anonymous = !own };
            if (prefab) go._asset = true;
            // The first own part carrying what the code gets from the owner's child N (CodeUse.Child) is that child.
            else if (own && component != null && Asked.TryGetValue(owner, out var asked) && asked.Part.IsAssignableFrom(component))
            {
                Asked.Remove(owner);
                go.transform.SetParent(owner.transform, false);
                go.transform.SetSiblingIndex(asked.Index);
            }
            else go.transform.SetParent((own ? Row(name, Group(owner, component, field), component, field) : owner).transform, false);
            var child = CodeUse.Child(field) ?? Bases(component).Select(CodeUse.Child).FirstOrDefault(c => c != null);
            if (child != null) Asked[go] = child.Value;
            var reached = CodeUse.Children(field);
            if (reached > 0) Reached[go] = reached;
            if (component != null) go.AddComponent(component);
            // A part of a class that stretches its own object (CodeUse.Stretched) is laid out over its parent, as the scene has it.
            if (!prefab && go.transform is RectTransform rt && Bases(component).Any(CodeUse.Stretched))
            {
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.sizeDelta = Vector2.zero;
            }
            var parts = CodeUse.Parts(field).Concat(Bases(component).SelectMany(CodeUse.Parts)).Where(t => !path.Contains(t)).ToList();
            foreach (var part in parts.Where(t => !go._components.Any(t.IsInstanceOfType))) go.AddComponent(part);
            if (component == null && parts.Count > 0) FillComponents(go, path);
            return go;
        }

        private static IEnumerable<Type> Bases(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) yield return t;
        }

        /// <summary>Where a part's field is in a [Header] group headed by a …Container or …Content transform the code
        /// shows or hides (CodeUse.Shown), that transform's object, which holds the group's parts as an editor layout does,
        /// after the children the code reads of it by index (CodeUse.Children); else the owner.</summary>
        private static GameObject Group(GameObject owner, Type component, FieldInfo field)
        {
            if (component == null) return owner;
            var fields = field.DeclaringType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).ToList();
            var head = fields.Take(fields.IndexOf(field) + 1).LastOrDefault(f => f.IsDefined(typeof(HeaderAttribute), false));
            if (head == null || head == field || !typeof(Transform).IsAssignableFrom(head.FieldType)
                || !head.Name.EndsWith("Container") && !head.Name.EndsWith("Content") || !CodeUse.Shown(head)) return owner;
            var group = (owner.transform.Find(head.Name) ?? owner.transform.Find(head.Name + "Row/" + head.Name))?._gameObject;
            if (group == null) return owner;
            // The children the code reads by index come first: a blank object makes them when asked for the last.
            var reached = CodeUse.Children(head);
            if (reached > 0) group.transform.GetChild(reached - 1);
            return group;
        }

        /// <summary>A control (graphic or selectable) of a UI object sits in a row of its own, as editor layouts
        /// place controls, and so does a part whose parent the code shows or hides (CodeUse.Contained); other
        /// holders sit right under their owner.</summary>
        private static GameObject Row(string name, GameObject owner, Type component, FieldInfo field)
        {
            var control = component != null && (typeof(UI.Graphic).IsAssignableFrom(component) || typeof(UI.Selectable).IsAssignableFrom(component));
            if (!(owner.transform is RectTransform) || !control && !CodeUse.Contained(field) && !Bases(component).Any(CodeUse.Contained)) return owner;
            var row = new GameObject(name + "Row", true) { _blank = true };
            row.transform.SetParent(owner.transform, false);
            return row;
        }

        /// <summary>A component holding UI parts (controls, texts, rect transforms) sits on a UI object.</summary>
        private static bool HoldsUi(Type component) =>
            component != null && Serialized.Fields(component, false).Select(f => Serialized.ElementType(f.FieldType) ?? f.FieldType)
                .Any(t => typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(RectTransform));

        /// <summary>A part added to an anonymous blank object (see GameObject._anonymous), filled like a scene's.</summary>
        internal static Component BlankPart(GameObject go, Type type)
        {
            type = type.IsAbstract ? ConcreteTypes(type).FirstOrDefault() : type;
            if (type == null) return null;
            Component part;
            FrameLoop.Suspend(true);
            try
            {
                part = go.AddComponent(type);
                FillComponents(go, new List<Type>());
            }
            finally
            {
                Assets.Clear();
                Asked.Clear();
                Reached.Clear();
                FrameLoop.Suspend(false);
            }
            if (go.IsLive) Lifecycle.ActivateTree(go);
            return part;
        }

        /// <summary>One more blank child of a blank object (see GameObject._blank).</summary>
        internal static void BlankChild(Transform parent)
        {
            var go = new GameObject("GameObject", parent is RectTransform) { _blank = true, _anonymous = true };
            go.transform.SetParent(parent, false);
        }

        /// <summary>Concrete types a field can hold, from the loaded assemblies: the field type's own assembly first, nearest first.</summary>
        internal static Type[] ConcreteTypes(Type type)
        {
            lock (ConcreteCache)
            {
                if (ConcreteCache.TryGetValue(type, out var found)) return found;
                var types = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == Serialized.Engine || a.GetReferencedAssemblies().Any(r => r.Name == Serialized.Engine.GetName().Name))
                    .SelectMany(Types)
                    .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t))
                    .OrderBy(t => t.Assembly == type.Assembly ? 0 : 1)
                    .ThenBy(t => t.Namespace == type.Namespace ? 0 : 1)
                    // A UI scene uses the canvas variant of a text (TextMeshProUGUI, not the world-space TextMeshPro).
                    .ThenBy(t => t.Name.EndsWith("UGUI") ? 0 : 1)
                    .ThenBy(Depth)
                    .ThenBy(t => t.FullName, StringComparer.Ordinal)
                    .ToArray();
                return ConcreteCache[type] = types;
            }
        }

        internal static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static int Depth(Type t)
        {
            var depth = 0;
            for (; t != null; t = t.BaseType) depth++;
            return depth;
        }
    }
}
