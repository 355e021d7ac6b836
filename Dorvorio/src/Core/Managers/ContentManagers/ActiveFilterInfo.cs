/*
 * Plain settable record that pairs a name with a result count and a data type.
 */
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class ActiveFilterInfo
    {
        public string Name { get; set; }
        public int ResultCount { get; set; }
        public DataType DataType { get; set; }
    }
}
