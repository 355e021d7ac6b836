/*
 * Holds table columns with rows keyed by map object at runtime, alongside a serializable
 * counterpart, TableDataDto, that keys the rows by string instead.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Models.DataTable
{
    public class TableData
    {
        public List<string> Columns { get; set; }
        public Dictionary<MapObject, List<string>> Rows { get; set; }
    }
    
    [System.Serializable]
    public class TableDataDto
    {
        public List<string> Columns { get; set; }
        public Dictionary<string, List<string>> Rows { get; set; }
    }
}
