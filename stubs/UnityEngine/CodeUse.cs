// Plain stand-in for the Unity engine: what the program's code asks of the objects in its serialized fields, read
// once from its IL; the scene-loading fill gives editor-made objects these parts (the rules at the top of SceneFill.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    internal static class CodeUse
    {
        private static readonly Dictionary<short, OpCode> Codes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        private static Dictionary<MemberInfo, HashSet<Type>> _parts;
        private static HashSet<MemberInfo> _contained;
        private static HashSet<FieldInfo> _used;
        private static HashSet<FieldInfo> _instantiated;
        private static HashSet<FieldInfo> _added;
        private static HashSet<Type> _stretched;
        private static HashSet<FieldInfo> _switchedOn;
        private static HashSet<FieldInfo> _switchedOther;
        private static HashSet<Assembly> _program;
        private static Dictionary<FieldInfo, List<(MethodBase, int)>> _loads;
        private static Dictionary<MemberInfo, int> _reach;
        private static Dictionary<MemberInfo, (int, Type)> _children;
        private static Dictionary<MemberInfo, int> _childReach;
        private static HashSet<MemberInfo> _shown;
        private static Dictionary<MemberInfo, MemberInfo> _copies;

        /// <summary>The program's components and the controls and graphics the code gets (GetComponent, not added in that
        /// method) from the object of a field, or from its own object (key: the component type).</summary>
        internal static IEnumerable<Type> Parts(MemberInfo subject)
        {
            Scan();
            return _parts.TryGetValue(subject, out var parts) ? parts : Enumerable.Empty<Type>();
        }

        /// <summary>How many elements the code reads from an array or list field by a constant index (field[2]: 3),
        /// directly or through a getter returning it.</summary>
        internal static int Reach(FieldInfo field)
        {
            Scan();
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return field.DeclaringType.GetProperties(all).Select(p => p.GetMethod)
                .Where(g => g != null && g.ReturnType == field.FieldType && Instructions(g).Any(c => c.Member == field))
                .Append<MemberInfo>(field).Select(m => _reach.TryGetValue(m, out var n) ? n : 0).Max();
        }

        /// <summary>The child the code gets a component of by index from the field's object, a copy of it, or its own
        /// object (GetChild(1).GetComponent&lt;T&gt;(): (1, T)), or null.</summary>
        internal static (int Index, Type Part)? Child(MemberInfo subject)
        {
            Scan();
            return _children.TryGetValue(subject, out var child) ? child : ((int, Type)?)null;
        }

        /// <summary>How many children the code reads by index from the field's object (GetChild(2): 3).</summary>
        internal static int Children(MemberInfo subject)
        {
            Scan();
            return _childReach.TryGetValue(subject, out var n) ? n : 0;
        }

        /// <summary>The code shows or hides the field's object (….gameObject.SetActive(…)).</summary>
        internal static bool Shown(MemberInfo subject)
        {
            Scan();
            return _shown.Contains(subject);
        }

        /// <summary>The code shows or hides the parent of the field's object, or of its own object (….parent.gameObject).</summary>
        internal static bool Contained(MemberInfo subject)
        {
            Scan();
            return _contained.Contains(subject);
        }

        /// <summary>The code calls members on the field's object and no method reading the field instantiates or returns it.</summary>
        internal static bool InPlace(FieldInfo field)
        {
            Scan();
            return _used.Contains(field) && !_instantiated.Contains(field);
        }

        /// <summary>The code adds to the list field itself (field.Add(…)): it fills it at run time.</summary>
        internal static bool Added(FieldInfo field)
        {
            Scan();
            return _added.Contains(field);
        }

        /// <summary>The class's code stretches its own object over its parent (through a method of the program that sets a rect
        /// transform's anchors to 0 and 1): a block laid out by anchors in its parent.</summary>
        internal static bool Stretched(Type subject)
        {
            Scan();
            return _stretched.Contains(subject);
        }

        /// <summary>The code switches the toggle field on (isOn = true) and never to another value, and so another toggle
        /// field of its class: it turns on one of them and leaves switching the others off to their group.</summary>
        internal static bool Grouped(FieldInfo field)
        {
            Scan();
            return _switchedOn.Except(_switchedOther).Count(f => f.DeclaringType == field.DeclaringType) > 1 && _switchedOn.Contains(field) && !_switchedOther.Contains(field);
        }

        /// <summary>The names the code tells the elements of a list field apart by: the string constants it compares an
        /// element's name with, following the element and its name through locals, captured variables and calls.</summary>
        internal static List<string> Names(FieldInfo field)
        {
            Scan();
            var names = new List<string>();
            var seen = new HashSet<(MethodBase, int)>();
            foreach (var (m, i) in _loads.TryGetValue(field, out var sites) ? sites : new List<(MethodBase, int)>()) Follow(m, Instructions(m), i, false, names, seen);
            return names;
        }

        /// <summary>Follows the value pushed at i (named: it is an object's name) to where it is compared with a constant.</summary>
        private static void Follow(MethodBase m, List<(OpCode Op, MemberInfo Member, object Arg)> code, int i, bool named, List<string> names, HashSet<(MethodBase, int)> seen)
        {
            var j = i + 1;
            while (j < code.Count && code[j].Op == OpCodes.Nop) j++;
            if (j == code.Count || !seen.Add((m, i))) return;
            var (op, member, arg) = code[j];
            var called = member as MethodInfo;
            if (op == OpCodes.Ldstr && named && j + 1 < code.Count && code[j + 1].Member is MethodInfo { Name: "op_Equality" or "Equals" } eq && eq.DeclaringType == typeof(string))
            {
                if (!names.Contains((string)arg)) names.Add((string)arg);
            }
            else if (op.Name.StartsWith("stloc"))
            {
                for (var k = 0; k < code.Count; k++)
                    if (code[k].Op.Name.StartsWith("ldloc") && Var(code[k]) == Var(code[j])) Follow(m, code, k, named, names, seen);
            }
            else if (op == OpCodes.Stfld && _loads.TryGetValue((FieldInfo)member, out var sites))
            {
                foreach (var (n, k) in sites) Follow(n, Instructions(n), k, named, names, seen);
            }
            else if (called != null && called.GetParameters().Length == 0 && !called.IsStatic && called.ReturnType != typeof(void))
            {
                Follow(m, code, j, named || called.Name == "get_name" && called.DeclaringType == typeof(Object), names, seen);
            }
            else if (called != null && called.GetParameters().Length > 0 && _program.Contains(called.DeclaringType.Assembly))
            {
                var inner = Instructions(called);
                var index = called.GetParameters().Length - (called.IsStatic ? 1 : 0);
                for (var k = 0; k < inner.Count; k++)
                    if (inner[k].Op.Name.StartsWith("ldarg") && Var(inner[k]) == index) Follow(called, inner, k, named, names, seen);
            }
        }

        /// <summary>The index of a local or argument an ldloc/stloc/ldarg instruction names, or the ldc.i4 constant.</summary>
        private static int Var((OpCode Op, MemberInfo Member, object Arg) c) =>
            c.Arg != null ? Convert.ToInt32(c.Arg) : c.Op.Name[c.Op.Name.Length - 1] - '0';

        private static void Scan()
        {
            lock (Codes)
            {
                if (_parts == null) Read();
            }
        }

        private static void Read()
        {
            _parts = new Dictionary<MemberInfo, HashSet<Type>>();
            _contained = new HashSet<MemberInfo>();
            _used = new HashSet<FieldInfo>();
            _instantiated = new HashSet<FieldInfo>();
            _added = new HashSet<FieldInfo>();
            _stretched = new HashSet<Type>();
            _switchedOn = new HashSet<FieldInfo>();
            _switchedOther = new HashSet<FieldInfo>();
            _loads = new Dictionary<FieldInfo, List<(MethodBase, int)>>();
            _reach = new Dictionary<MemberInfo, int>();
            _children = new Dictionary<MemberInfo, (int, Type)>();
            _childReach = new Dictionary<MemberInfo, int>();
            _shown = new HashSet<MemberInfo>();
            _copies = new Dictionary<MemberInfo, MemberInfo>();
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var program = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != Serialized.Engine && a.GetReferencedAssemblies().Any(r => r.Name == Serialized.Engine.GetName().Name));
            _program = new HashSet<Assembly>(program);
            foreach (var type in _program.SelectMany(SceneFill.Types))
            {
                foreach (var m in type.GetMethods(all).Cast<MethodBase>().Concat(type.GetConstructors(all)))
                {
                    var code = Instructions(m);
                    var adds = code.Any(c => (c.Member as MethodInfo)?.Name == "AddComponent");
                    var instantiates = code.Any(c => (c.Member as MethodInfo)?.Name == "Instantiate");
                    for (var i = 0; i < code.Count; i++)
                    {
                        if (code[i].Op == OpCodes.Ldfld && code[i].Member is FieldInfo loaded)
                        {
                            if (!_loads.TryGetValue(loaded, out var sites)) _loads[loaded] = sites = new List<(MethodBase, int)>();
                            sites.Add((m, i));
                        }
                        if (code[i].Member != null && i + 2 < code.Count && code[i + 1].Op.Name.StartsWith("ldc.i4")
                            && (code[i + 2].Op.Name.StartsWith("ldelem") || (code[i + 2].Member as MethodInfo)?.Name == "get_Item"))
                        {
                            _reach[code[i].Member] = Math.Max(_reach.TryGetValue(code[i].Member, out var n) ? n : 0, Var(code[i + 1]) + 1);
                        }
                        var subject = code[i].Member as FieldInfo ?? (code[i].Op == OpCodes.Ldarg_0 && !m.IsStatic ? (MemberInfo)type : null);
                        if (subject == null) continue;
                        var j = After(code, i);
                        if (j == code.Count) continue;
                        var next = code[j].Member as MethodInfo;
                        // A field's object, or a copy of it the code instantiates, taken into a local or a captured variable is
                        // asked through it too (var b = _tabs[i].Button; b.GetComponent<…>(); var c = Instantiate(_prefab, …); c.…).
                        var s = subject is FieldInfo ? Copy(code, i) : -1;
                        s = s < 0 ? j : After(code, s);
                        var gets = subject is FieldInfo && (code[s].Op.Name.StartsWith("stloc") || code[s].Op == OpCodes.Stfld)
                            ? Enumerable.Range(0, code.Count).Where(k => code[s].Op == OpCodes.Stfld ? code[k].Op == OpCodes.Ldfld && code[k].Member == code[s].Member
                                : code[k].Op.Name.StartsWith("ldloc") && Var(code[k]) == Var(code[s])).Select(k => After(code, k))
                            : new[] { s };
                        if (subject is FieldInfo && code[s].Op == OpCodes.Stfld) _copies[code[s].Member] = subject;
                        foreach (var get in gets.Where(k => k < code.Count && !adds))
                        {
                            if (code[get].Op.Name.StartsWith("ldc.i4") && get + 1 < code.Count && (code[get + 1].Member as MethodInfo)?.Name == "GetChild")
                            {
                                _childReach[subject] = Math.Max(_childReach.TryGetValue(subject, out var n) ? n : 0, Var(code[get]) + 1);
                                if (get + 2 < code.Count && code[get + 2].Member is MethodInfo { Name: "GetComponent", IsGenericMethod: true } child)
                                    _children[subject] = (Var(code[get]), child.GetGenericArguments()[0]);
                            }
                            if (!(code[get].Member is MethodInfo { Name: "GetComponent", IsGenericMethod: true } call)) continue;
                            var part = call.GetGenericArguments()[0];
                            // A graphic asked for by an abstract type (TMP_Text, Graphic) is its first concrete stand-in.
                            var graphic = typeof(UI.Graphic).IsAssignableFrom(part);
                            if (graphic && part.IsAbstract) part = SceneFill.ConcreteTypes(part).First();
                            if (!part.IsAbstract && typeof(Component).IsAssignableFrom(part)
                                && (part.Assembly != Serialized.Engine || graphic || typeof(UI.Selectable).IsAssignableFrom(part)))
                            {
                                if (!_parts.TryGetValue(subject, out var set)) _parts[subject] = set = new HashSet<Type>();
                                set.Add(part);
                            }
                        }
                        if ((code[j - 1].Member as MethodInfo)?.Name == "get_gameObject" && (code.Skip(j).FirstOrDefault(c => c.Member is MethodBase).Member as MethodInfo)?.Name == "SetActive") _shown.Add(subject);
                        if (subject is Type own && next != null && Stretches(next)) _stretched.Add(own);
                        if (next?.Name == "get_parent" && j + 1 < code.Count && (code[j + 1].Member as MethodInfo)?.Name == "get_gameObject") _contained.Add(subject);
                        if (!(subject is FieldInfo field)) continue;
                        if (code.Skip(i + 1).FirstOrDefault(c => c.Member is MethodBase).Member is MethodInfo { Name: "Add" } add && add.DeclaringType == field.FieldType) _added.Add(field);
                        if (code[i].Op == OpCodes.Ldfld && typeof(UI.Toggle).IsAssignableFrom(field.FieldType)
                            && code.Skip(i + 1).FirstOrDefault(c => c.Member is MethodBase).Member is MethodInfo { Name: "set_isOn" or "SetIsOnWithoutNotify" } setter)
                            (code[j].Op == OpCodes.Ldc_I4_1 && code[j + 1].Member == setter ? _switchedOn : _switchedOther).Add(field);
                        if (instantiates || code[j].Op == OpCodes.Ret) _instantiated.Add(field);
                        else if (next != null && !next.IsStatic && next.DeclaringType.IsAssignableFrom(field.FieldType)) _used.Add(field);
                    }
                }
            }
            // A field holding a copy of another's object (or the same object) is asked for its children in its stead.
            foreach (var (copy, source) in _copies)
                if (_children.TryGetValue(copy, out var child)) _children[source] = child;
        }

        /// <summary>A static method of the program that stretches the rect transform it is given over its parent (anchorMin = zero,
        /// anchorMax = one).</summary>
        private static bool Stretches(MethodInfo m)
        {
            if (!m.IsStatic || !_program.Contains(m.DeclaringType.Assembly) || m.GetParameters().FirstOrDefault()?.ParameterType != typeof(RectTransform)) return false;
            var code = Instructions(m);
            bool Sets(string anchor, string value) => Enumerable.Range(1, Math.Max(0, code.Count - 1))
                .Any(k => (code[k].Member as MethodInfo)?.Name == anchor && code[k - 1].Member is MethodInfo { Name: var v } g && v == value && g.DeclaringType == typeof(Vector2));
            return Sets("set_anchorMin", "get_zero") && Sets("set_anchorMax", "get_one");
        }

        /// <summary>The Instantiate call that copies the object pushed at i (its first argument), or -1.</summary>
        private static int Copy(List<(OpCode Op, MemberInfo Member, object Arg)> code, int i)
        {
            var pushed = 0;
            for (var k = i + 1; k < code.Count; k++)
            {
                if (code[k].Member is MethodInfo m && (m.Name == "Instantiate" || m.IsStatic || m.GetParameters().Length > 0))
                    return m.Name == "Instantiate" && m.GetParameters().Length == pushed + 1 ? k : -1;
                if (new[] { "ldarg", "ldloc", "ldc", "ldnull", "ldstr", "ldsfld" }.Any(code[k].Op.Name.StartsWith)) pushed++;
            }
            return -1;
        }

        /// <summary>The instruction after i, past getters of the object's transform or game object.</summary>
        private static int After(List<(OpCode Op, MemberInfo Member, object Arg)> code, int i)
        {
            var j = i + 1;
            while (j < code.Count && code[j].Member is MethodInfo g && g.Name != "get_parent" && IsObjectGetter(g)) j++;
            return j;
        }

        /// <summary>A getter of an object's transform, game object or rect transform (transform, gameObject, RectTr…).</summary>
        private static bool IsObjectGetter(MethodInfo m) =>
            m.Name.StartsWith("get_") && !m.IsStatic && m.GetParameters().Length == 0
            && (typeof(Transform).IsAssignableFrom(m.ReturnType) || m.ReturnType == typeof(GameObject));

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<MethodBase, List<(OpCode Op, MemberInfo Member, object Arg)>> Decoded =
            new System.Collections.Concurrent.ConcurrentDictionary<MethodBase, List<(OpCode Op, MemberInfo Member, object Arg)>>();

        /// <summary>A method's instructions, decoded once.</summary>
        private static List<(OpCode Op, MemberInfo Member, object Arg)> Instructions(MethodBase m) => Decoded.GetOrAdd(m, Decode);

        private static List<(OpCode Op, MemberInfo Member, object Arg)> Decode(MethodBase m)
        {
            var list = new List<(OpCode, MemberInfo, object)>();
            byte[] il;
            try
            {
                il = m.GetMethodBody()?.GetILAsByteArray();
            }
            catch (Exception e) when (e is BadImageFormatException || e is InvalidOperationException)
            {
                il = null;
            }
            if (il == null) return list;
            var typeArgs = m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null;
            var methodArgs = m.IsGenericMethod ? m.GetGenericArguments() : null;
            for (var i = 0; i < il.Length;)
            {
                var op = il[i] == 0xFE ? Codes[(short)(0xFE00 | il[i + 1])] : Codes[il[i]];
                i += op.Size;
                MemberInfo member = null;
                object arg = op.OperandType switch
                {
                    OperandType.InlineString => m.Module.ResolveString(BitConverter.ToInt32(il, i)),
                    OperandType.ShortInlineVar => il[i],
                    OperandType.ShortInlineI => (sbyte)il[i],
                    OperandType.InlineI => BitConverter.ToInt32(il, i),
                    OperandType.InlineVar => BitConverter.ToUInt16(il, i),
                    _ => null
                };
                if (op.OperandType == OperandType.InlineMethod || op.OperandType == OperandType.InlineField)
                {
                    try
                    {
                        member = m.Module.ResolveMember(BitConverter.ToInt32(il, i), typeArgs, methodArgs);
                    }
                    catch (Exception e) when (e is ArgumentException || e is TypeLoadException || e is MissingMemberException || e is BadImageFormatException)
                    {
                    }
                }
                list.Add((op, member, arg));
                i += op.OperandType switch
                {
                    OperandType.InlineNone => 0,
                    OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
                    OperandType.InlineVar => 2,
                    OperandType.InlineI8 or OperandType.InlineR => 8,
                    OperandType.InlineSwitch => 4 + 4 * BitConverter.ToInt32(il, i),
                    _ => 4
                };
            }
            return list;
        }
    }
}
