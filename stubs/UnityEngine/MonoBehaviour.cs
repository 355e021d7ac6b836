// Plain stand-in for the Unity engine: UnityEngine.MonoBehaviour.
// Messages (Awake, Start, Update...) are found by reflection and driven by FrameLoop (Lifecycle.cs);
// coroutines and Invoke are kept in Scheduler.cs.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by Lifecycle.cs.
        internal bool _awoken;
        internal bool _onEnableCalled;
        internal bool _started;
        internal bool _startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = Lifecycle.Call(this, methodName) as IEnumerator;
            return routine == null ? null : Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, routine);

        public void StopCoroutine(string methodName) => Scheduler.Stop(this, methodName);

        public void StopAllCoroutines() => Scheduler.StopAll(this);

        public void Invoke(string methodName, float time) => Scheduler.Invoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
