using System;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A stored data item attached to one content item, e.g. a licence's drill status.
    /// </summary>
    public class MetaData
    {
        public Guid ReferenceContentId { get; set; }
        public object Values { get; set; }
    }
}
