/*
 * Image fitting modes; Fit is 0 and so the default.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public enum ImageFitSetting
    {
        Fit,
        Fill,
        Padding,
        Original
    }
}
