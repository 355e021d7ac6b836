using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    /// <summary>
    /// The attribute sources found for one data type in the filter editor, each listed once.
    /// </summary>
    public class FilterDataSource
    {
        public DataType DataType { get; }
        public List<string> Source { get; } = new List<string>();

        public FilterDataSource(DataType dataType)
        {
            DataType = dataType;
        }

        public void AddSource(string source)
        {
            if (!Source.Contains(source)) Source.Add(source);
        }
    }
}
