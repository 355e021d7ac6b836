using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Runs a function and logs how long it took under a label.
    /// </summary>
    public static class Timed
    {
        public static T Value<T>(string label, Func<T> func)
        {
            var stopwatch = Stopwatch.StartNew();
            var result = func();
            Debug.Log($"{label}: {stopwatch.ElapsedMilliseconds} ms");
            return result;
        }
    }
}
