using Newtonsoft.Json;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A search answer holding stored data items.
    /// </summary>
    public class RootObject
    {
        [JsonProperty("result")]
        public MetaData[] Result { get; set; }
    }
}
