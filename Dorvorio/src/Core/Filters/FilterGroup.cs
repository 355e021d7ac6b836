/*
 * Holds a filter group's identifier and display name, both fixed once the object is constructed.
 */
using System;

namespace Dorvorio.Core.Filters
{
    public class FilterGroup
    {
        public Guid ContentId { get; }

        public string Name { get; }

        public FilterGroup(Guid contentId, string name)
        {
            ContentId = contentId;
            Name = name;
        }
    }
}
