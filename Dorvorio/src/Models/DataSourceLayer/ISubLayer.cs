using System;
using Dorvorio.Core.DataLayer;

namespace Dorvorio.Models.DataSourceLayer
{
    /// <summary>
    /// What a sub-layer of a data source is: its id, name and the type of data it holds.
    /// </summary>
    public interface ISubLayer
    {
        Guid ContentId { get; }
        string Name { get; }
        DataTypeInfo DataTypeInfo { get; }
    }
}
