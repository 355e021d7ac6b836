/*
 * Quality levels 0 to 3; the enum shares its name with UnityEngine.Resolution.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public enum Resolution
    {
        Thumbnail,
        Low,
        Medium,
        High
    }
}
