using System.Linq;
using BestHTTP;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Checks and readers for the service's responses, which wrap their data in an envelope whose
    /// "result" holds the payload.
    /// </summary>
    public static class HttpExtensions
    {
        public static bool IsNonNullAndSuccess(this HTTPResponse response)
        {
            return response != null && response.IsSuccess;
        }

        /// <summary>
        /// Status, message and body, for logging; also safe on a missing response.
        /// </summary>
        public static string FormatMessage(this HTTPResponse response)
        {
            if (response == null)
                return "No response.";

            return $"Status code: {response.StatusCode}. Message: {response.Message}. Data: {response.DataAsText}";
        }

        /// <summary>
        /// The envelope's "result" as JSON text.
        /// </summary>
        public static string GetDataModelResultToJsonString(this HTTPResponse response)
        {
            return JObject.Parse(response.DataAsText)["result"]?.ToString();
        }

        /// <summary>
        /// The objects of the envelope's "result" array.
        /// </summary>
        public static JObject[] GetDataModelResultAsJsonObjectArray(this HTTPResponse response)
        {
            var result = JObject.Parse(response.DataAsText)["result"] as JArray;
            return result?.OfType<JObject>().ToArray() ?? new JObject[0];
        }
    }
}
