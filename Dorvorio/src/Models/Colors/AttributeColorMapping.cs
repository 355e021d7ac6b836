/*
 * Pairs a name with a string-to-string dictionary, and Mappings stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Dorvorio.Models.Colors
{
    public class AttributeColorMapping
    {
        public string Name { get; set; }
        public Dictionary<string, string> Mappings;

        public AttributeColorMapping()
        {
        }
    }
}
