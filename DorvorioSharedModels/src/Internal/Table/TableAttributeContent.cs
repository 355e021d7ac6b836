/*
 * Links one piece of content (type and ID) to its table data type, table content type and a list
 * of TableAttributes, each a named, typed group of column names. The lists start empty rather than
 * null.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.Internal.Table
{
    public class TableAttributesContent : IContentModel
    {
        public string ContentType { get; set; }
        public Guid ContentId { get; set; }
        public string TableDataType { get; set; }
        public string TableContentType { get; set; }
        public List<TableAttributes> Attributes = new List<TableAttributes>();
    }

    public class TableAttributes
    {
        public string Name = string.Empty;
        public string Type = string.Empty;
        public List<string> Columns = new List<string>();
    }
}
