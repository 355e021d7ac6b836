using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Generic.AuditInfo;

namespace Dorvorio.IO.Filters
{
    /// <summary>
    /// Stored form of a custom filter (FilterNew). The data type is kept as its name.
    /// </summary>
    public class FilterDtoNew
    {
        public Guid ContentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DataType { get; set; }
        public List<string> ContentTypes { get; set; }
        public Guid FilterGroupId { get; set; }
        public List<SelectedFilterParametersDto> FilterParameters { get; set; }
        public AuditInfoDto AuditInfo { get; set; }
    }
}
