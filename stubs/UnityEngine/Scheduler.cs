// Plain stand-in for the Unity engine: coroutines and Invoke, driven by FrameLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Scheduler
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Done
        }

        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
        }

        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static readonly List<Invocation> Invocations = new List<Invocation>();

        internal static void Clear()
        {
            Running.Clear();
            Invocations.Clear();
        }

        /// <summary>Runs the routine at once up to its first yield, as Unity does.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner._gameObject.activeInHierarchy || !owner._gameObject.IsLive)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, MethodName = methodName };
            co.Stack.Push(routine);
            Running.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Done) return;
                if (!more)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) Finish(co);
                    continue;
                }
                co.Frame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.Wait = Wait.Seconds;
                        co.ResumeAt = Time.time + w.Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.Wait = Wait.EndOfFrame;
                        return;
                    case Coroutine c:
                        if (c.Done) continue;
                        co.Wait = Wait.Done;
                        co.Target = c;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        co.Wait = Wait.Done;
                        co.Target = op;
                        return;
                    case IEnumerator nested:
                        co.Stack.Push(nested);
                        continue;
                    // This scheduler has no fixed-step wait: any value not matched above, null
                    // included, resumes on a later frame, whereas Unity resumes a
                    // WaitForFixedUpdate after the physics step.
                    default:
                        co.Wait = Wait.NextFrame;
                        return;
                }
            }
        }

        /// <summary>A finished coroutine resumes the ones waiting on it at once.</summary>
        private static void Finish(Coroutine co)
        {
            co.Done = true;
            Running.Remove(co);
            foreach (var waiter in Running.Where(r => r.Wait == Wait.Done && r.Target == co).ToList())
            {
                Advance(waiter);
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.Wait)
            {
                case Wait.NextFrame: return co.Frame < Time.frameCount;
                case Wait.Seconds: return co.Frame < Time.frameCount && Time.time >= co.ResumeAt;
                case Wait.Done: return co.Target is Coroutine c ? c.Done : ((AsyncOperation)co.Target).isDone;
                default: return false;
            }
        }

        /// <summary>After Update: coroutines waiting for a frame, for seconds or for another to finish.</summary>
        internal static void RunFrame()
        {
            foreach (var co in Running.ToArray())
            {
                if (!co.Done && co.Wait != Wait.EndOfFrame && Ready(co)) Advance(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (var co in Running.ToArray())
            {
                if (!co.Done && co.Wait == Wait.EndOfFrame) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.Owner == owner) Kill(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in Running.Where(c => c.Owner == owner && c.MethodName == methodName).ToList()) Kill(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in Running.Where(c => c.Owner == owner).ToList()) Kill(co);
        }

        private static void Kill(Coroutine co)
        {
            co.Done = true;
            Running.Remove(co);
        }

        internal static void Forget(MonoBehaviour owner)
        {
            StopAll(owner);
            Invocations.RemoveAll(i => i.Owner == owner);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) =>
            Invocations.Add(new Invocation { Owner = owner, Method = method, At = Time.time + time });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            Invocations.RemoveAll(i => i.Owner == owner && i.Method == method);

        internal static void RunInvokes()
        {
            foreach (var inv in Invocations.ToArray())
            {
                if (Time.time < inv.At || !Invocations.Remove(inv)) continue;
                if (!inv.Owner._destroyed) Lifecycle.Call(inv.Owner, inv.Method);
            }
        }
    }
}
