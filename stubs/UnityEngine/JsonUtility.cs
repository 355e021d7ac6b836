// Plain stand-in for the Unity engine: UnityEngine.JsonUtility, handed on to Json.NET (PLAN.md "The Unity stand-in").
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
