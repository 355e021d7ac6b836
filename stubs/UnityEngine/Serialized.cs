// Plain stand-in for the Unity engine: which fields Unity's serializer keeps.
// Used by Instantiate (Cloner.cs) and the scene-loading fill (SceneFill.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialized
    {
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        private static readonly Dictionary<(Type, bool), FieldInfo[]> Cache = new Dictionary<(Type, bool), FieldInfo[]>();

        /// <summary>
        /// Public or [SerializeField] instance fields of a serializable type, up to the engine's base classes.
        /// For a copy, the stand-in's own types also keep their private fields (unless [NonSerialized]).
        /// </summary>
        internal static FieldInfo[] Fields(Type type, bool forCopy)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue((type, forCopy), out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsLiteral) continue;
                        // A readonly field marked [SerializeField] is kept here, though Unity
                        // never serializes readonly fields.
                        var visible = (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false);
                        if (!visible && !(forCopy && t.Assembly == Engine)) continue;
                        if (IsSerializable(f.FieldType)) list.Add(f);
                    }
                }
                return Cache[(type, forCopy)] = list.ToArray();
            }
        }

        private static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        internal static bool IsFramework(Assembly a)
        {
            var n = a.GetName().Name;
            return n == "mscorlib" || n == "netstandard" || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("Newtonsoft");
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            var element = ElementType(t);
            if (element != null) return ElementType(element) == null && IsSerializable(element);
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType) return t.Assembly == Engine || (t.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(t.Assembly));
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(t.Assembly);
        }

        /// <summary>Plain [Serializable] class, or struct of the program (not an engine object, not a collection).</summary>
        internal static bool IsPlain(Type t) => (t.IsClass || !t.IsPrimitive && !t.IsEnum && t.Assembly != Engine) && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null && IsSerializable(t);

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
    }
}
