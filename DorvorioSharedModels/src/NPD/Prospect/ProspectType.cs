/*
 * Prospect classification, where Discovery, not NotSet, is the default zero value.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public enum ProspectType
    {
        Discovery,
        Prospect,
        Lead, 
        NotSet,
        Other
    }
}
