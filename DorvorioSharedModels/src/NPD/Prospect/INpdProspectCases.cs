/*
 * Named holder of three read-only Case entries, Case1 to Case3.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public interface INpdProspectCases
    {
        string Name { get; set; }
        Case Case1 { get; }
        Case Case2 { get; }
        Case Case3 { get; }
    }
}
