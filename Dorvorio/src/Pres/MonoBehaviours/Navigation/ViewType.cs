/*
 * View kinds; Map is 0 and so the default.
 */
namespace Dorvorio.Pres.MonoBehaviours.Navigation
{
    public enum ViewType
    {
        Map,
        Utm,
        Globe,
        Wellbore,
        Document
    }
}
