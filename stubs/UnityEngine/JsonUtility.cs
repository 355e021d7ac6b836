// Plain stand-in for the Unity engine: UnityEngine.JsonUtility, handed on to Json.NET.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
