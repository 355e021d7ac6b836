using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// One row of an options menu or side menu. Icon may be null.
    /// </summary>
    public interface IMenuRow
    {
        MenuRowType RowType { get; }
        string Label { get; }
        Sprite Icon { get; }
    }
}
