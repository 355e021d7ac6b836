/*
 * JSON models for a surface response: the "result" property maps to SurfaceResult and the other
 * properties bind by name. SurfaceFiles pairs a file name with its URL.
 */
using Newtonsoft.Json;

namespace Dorvorio.Surfaces
{
    public class SurfaceDataForContentModel
    {
        [JsonProperty("result")] public SurfaceResult SurfaceResult { get; set; }

        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }

    public class SurfaceFiles
    {
        public string fileName { get; set; }
        public string url { get; set; }
    }
}
