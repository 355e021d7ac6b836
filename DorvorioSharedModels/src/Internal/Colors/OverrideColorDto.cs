using System;
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Internal.Colors
{
    /// <summary>
    /// Stored form of the colours a user set for one value of one attribute (e.g. the value "Oil"
    /// of "HydrocarbonType"); the first colour is the one in use.
    /// </summary>
    public class OverrideColorDto
    {
        public Guid ContentId { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValueName { get; set; }
        public List<RGB> OverrideColors { get; set; }
    }
}
