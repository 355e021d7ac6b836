// Plain stand-in for the Unity engine: the player's frame loop.
// The host part that the start program (Player/) and the tests drive:
//   FrameLoop.Reset(dataFolder);                  // fresh scene (the old one torn down), time 0, Input cleared;
//                                                 //   persistentDataPath = dataFolder/persistent, dataPath = dataFolder/Data,
//                                                 //   Resources.Load reads dataFolder/Data/Resources
//   using (FrameLoop.BeginSceneLoad())            // objects made inside the scope are the scene the player places:
//   {                                             //   no Awake/OnEnable yet; fields may be set by hand here
//       var managers = new GameObject("Managers");
//       managers.AddComponent<SomeManager>();
//   }                                             // on dispose: the scene-loading fill (SceneFill.cs) of their serialized
//                                                 //   fields, then Awake/OnEnable root by root, depth first
//   FrameLoop.Step(); FrameLoop.Run(50); FrameLoop.RunUntil(() => done, 500);
//   FrameLoop.Post(action);                       // any thread; runs on the loop thread at the start of the next frame
//                                                 //   (what it throws is logged)
//   SynchronizationContext.SetSynchronizationContext(FrameLoop.Context); // the loop's thread resumes an await on the loop,
//                                                 //   as Unity's main thread does (the start installs it; a frame and a scene
//                                                 //   load run with it in any case)
//   if (FrameLoop.QuitRequested) FrameLoop.Quit(); // Application.Quit asks; Quit sends OnApplicationQuit and tears down
// One frame (Step): posted actions, Start of new behaviours, Update, Invoke, coroutines, LateUpdate,
// end-of-frame coroutines, deferred Destroy, Input's one-frame states cleared, then time advances by DeltaTime
// (default 0.02 s). Input.cs says how the host presses keys and moves the mouse.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> StartQueue = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float at)> Destroys = new List<(Object, float)>();
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        private static readonly List<GameObject> Loading = new List<GameObject>();
        private static int _loadDepth;
        private static int _suspendDepth;

        /// <summary>Seconds one frame advances Time.time by.</summary>
        public static float DeltaTime { get; set; } = 0.02f;

        /// <summary>Application.version.</summary>
        public static string Version { get; set; } = "1.0.0";

        /// <summary>Application.productName.</summary>
        public static string ProductName { get; set; } = "Dorvorio";

        /// <summary>Unity's synchronization context: work posted to it (the rest of an async method) runs at the start of the
        /// next frame, and what it throws is logged.</summary>
        public static SynchronizationContext Context { get; } = new LoopContext();

        /// <summary>Set by Application.Quit; the host then calls Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Lifecycle held back: while a scene loads or a clone is being built.</summary>
        internal static bool Suspended => _loadDepth > 0 || _suspendDepth > 0;

        public static void Reset(string dataFolder)
        {
            _loadDepth = 0;
            _suspendDepth = 0;
            TearDown();
            Objects.Clear();
            Behaviours.Clear();
            StartQueue.Clear();
            Destroys.Clear();
            Loading.Clear();
            Scheduler.Clear();
            while (Posted.TryDequeue(out _))
            {
            }
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset(dataFolder);
        }

        /// <summary>Objects made until the scope is disposed form the loaded scene (see the top of this file).</summary>
        public static IDisposable BeginSceneLoad()
        {
            _loadDepth++;
            return new SceneLoad();
        }

        private sealed class SceneLoad : IDisposable
        {
            private readonly SynchronizationContext _caller = Enter();
            private bool _disposed;

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                if (_loadDepth > 1)
                {
                    _loadDepth--;
                    return;
                }
                var placed = Loading.Where(g => !g._destroyed).ToList();
                try
                {
                    SceneFill.Fill(placed);
                }
                finally
                {
                    Loading.Clear();
                    _loadDepth--;
                }
                foreach (var root in placed.Select(g => g.transform.root._gameObject).Distinct().ToList())
                {
                    if (root.IsLive) Lifecycle.ActivateTree(root);
                }
                SynchronizationContext.SetSynchronizationContext(_caller);
            }
        }

        /// <summary>Installs the loop's context on the calling thread; the caller's, to put back.</summary>
        private static SynchronizationContext Enter()
        {
            var caller = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            return caller;
        }

        /// <summary>One frame, run with the loop's synchronization context (the caller's is put back after it).</summary>
        public static void Step()
        {
            var caller = Enter();
            try
            {
                Frame();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(caller);
            }
        }

        private static void Frame()
        {
            for (var n = Posted.Count; n > 0 && Posted.TryDequeue(out var action); n--)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            RunStarts();
            Behaviours.RemoveAll(b => b._destroyed);
            var live = Behaviours.ToArray();
            foreach (var mb in live)
            {
                if (Updating(mb)) Lifecycle.Call(mb, "Update");
            }
            Scheduler.RunInvokes();
            Scheduler.RunFrame();
            foreach (var mb in live)
            {
                if (Updating(mb)) Lifecycle.Call(mb, "LateUpdate");
            }
            Scheduler.RunEndOfFrame();
            RunDestroys();
            Input.EndFrame();
            Time.Advance(DeltaTime);
        }

        public static void Run(int frames)
        {
            for (var i = 0; i < frames; i++) Step();
        }

        /// <summary>Steps until the condition holds (true) or maxFrames pass (false); sleeps ~5 ms between frames, so replies from other threads come in.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
                Thread.Sleep(5);
            }
            return condition();
        }

        public static void Post(Action action) => Posted.Enqueue(action);

        private sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => FrameLoop.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>OnApplicationQuit on live behaviours, then the scene is torn down (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (!mb._destroyed && mb._awoken && mb._gameObject.IsLive) Lifecycle.Call(mb, "OnApplicationQuit");
            }
            TearDown();
        }

        private static void TearDown()
        {
            foreach (var root in Objects.Where(g => g.transform._parent == null).ToList())
            {
                DestroyNow(root);
            }
            Objects.RemoveAll(g => g._destroyed);
        }

        private static bool Updating(MonoBehaviour mb) =>
            mb._started && !mb._destroyed && mb._enabled && mb._gameObject.activeInHierarchy && mb._gameObject.IsLive;

        private static void RunStarts()
        {
            for (var pass = 0; pass < 100 && StartQueue.Count > 0; pass++)
            {
                var batch = StartQueue.ToArray();
                StartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb._startQueued = false;
                    if (mb._started || mb._destroyed || !mb._enabled || !mb._gameObject.activeInHierarchy || !mb._gameObject.IsLive) continue;
                    mb._started = true;
                    if (Lifecycle.Call(mb, "Start") is System.Collections.IEnumerator routine) Scheduler.Start(mb, routine, null);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
            if (_loadDepth > 0) Loading.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb) => Behaviours.Add(mb);

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (mb._startQueued) return;
            mb._startQueued = true;
            StartQueue.Add(mb);
        }

        internal static void Suspend(bool on) => _suspendDepth += on ? 1 : -1;

        /// <summary>Live scene objects in creation order (prefab assets and destroyed objects left out).</summary>
        internal static IEnumerable<GameObject> SceneObjects() => Objects.Where(g => g.IsLive).ToList();

        internal static void ScheduleDestroy(Object obj, float delay) => Destroys.Add((obj, Time.time + delay));

        private static void RunDestroys()
        {
            foreach (var d in Destroys.ToArray())
            {
                if (d.at > Time.time) continue;
                Destroys.Remove(d);
                DestroyNow(d.obj);
            }
            Objects.RemoveAll(g => g._destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy && go.IsLive) Lifecycle.ActiveChanged(go, false);
                    DestroyTree(go);
                    go.transform._parent?._children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) Lifecycle.Destroying(mb);
                    c._gameObject._components.Remove(c);
                    c._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) Lifecycle.Destroying(mb);
            }
            foreach (var child in go.transform._children.ToArray()) DestroyTree(child._gameObject);
            foreach (var c in go._components) c._destroyed = true;
            go._destroyed = true;
        }
    }
}
