// Plain stand-in for the Unity engine: the MonoBehaviour messages.
// Awake/OnEnable/OnDisable/OnDestroy in Unity's order; message methods found by reflection, private or public.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        private static MethodInfo Find(Type type, string name)
        {
            lock (Methods)
            {
                if (Methods.TryGetValue((type, name), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition);
                    if (found != null) break;
                }
                Methods[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Calls a message method if the behaviour has one; an exception is logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, string name)
        {
            var method = Find(mb.GetType(), name);
            if (method == null) return null;
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static void Added(MonoBehaviour mb)
        {
            FrameLoop.RegisterBehaviour(mb);
            // While FrameLoop.Suspended is set, the new behaviour is only registered and gets no
            // Awake or OnEnable here, whereas Unity calls both at once when a behaviour is added
            // to an active scene object.
            if (!FrameLoop.Suspended && mb._gameObject.IsLive) Awaken(mb);
        }

        /// <summary>Awake (once), then OnEnable if enabled, then Start is queued for the next frame.</summary>
        private static void Awaken(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb._gameObject.activeInHierarchy) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
            if (!mb._destroyed && mb._enabled && !mb._onEnableCalled && mb._gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                Call(mb, "OnEnable");
                if (!mb._started) FrameLoop.QueueStart(mb);
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb._onEnableCalled) return;
            mb._onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            // While FrameLoop.Suspended is set, enabling or disabling sends no OnEnable or
            // OnDisable, and ActiveChanged likewise ignores activation, whereas Unity sends these
            // messages at once.
            if (FrameLoop.Suspended || mb._gameObject == null || !mb._gameObject.IsLive) return;
            if (mb._enabled) Awaken(mb);
            else Disable(mb);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (FrameLoop.Suspended || !go.IsLive) return;
            if (active) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray()) Awaken(mb);
            foreach (var child in go.transform._children.ToArray())
            {
                if (!child._destroyed) ActivateTree(child._gameObject);
            }
        }

        /// <summary>OnDisable down the tree; coroutines stop when their object is deactivated.</summary>
        internal static void DeactivateTree(GameObject go)
        {
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
            {
                Disable(mb);
                Scheduler.StopAll(mb);
            }
            foreach (var child in go.transform._children.ToArray())
            {
                if (child._gameObject._activeSelf) DeactivateTree(child._gameObject);
            }
        }

        internal static void Destroying(MonoBehaviour mb)
        {
            // While suspended, a destroyed behaviour gets neither OnDisable nor OnDestroy, both of
            // which Unity sends, but its coroutines are still forgotten.
            if (mb._gameObject.IsLive && !FrameLoop.Suspended)
            {
                Disable(mb);
                if (mb._awoken) Call(mb, "OnDestroy");
            }
            Scheduler.Forget(mb);
        }

        /// <summary>Sends a message to the awake, enabled behaviours of an object.</summary>
        internal static void Send(GameObject go, string name)
        {
            if (FrameLoop.Suspended || !go.activeInHierarchy) return;
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb._onEnableCalled && !mb._destroyed) Call(mb, name);
            }
        }
    }
}
