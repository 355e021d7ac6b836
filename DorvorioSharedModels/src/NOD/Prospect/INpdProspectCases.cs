/*
 * Contract for a named prospect that exposes three read-only Case values.
 */
using Dorvorio.Shared.Models.NPD.Prospect;
namespace Dorvorio.Shared.Models.NOD.Prospect
{
    public interface INpdProspectCases
    {
        #region Properties

        string Name { get; set; }
        Case Case1 { get; }
        Case Case2 { get; }
        Case Case3 { get; }

        #endregion
    }
}
