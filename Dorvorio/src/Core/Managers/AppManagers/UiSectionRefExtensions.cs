/*
 * Treats Section, Popup and HoverPopup as UI panels; every other section reference returns false.
 */
namespace Dorvorio.Core.Managers.AppManagers
{
    public static class UiSectionRefExtensions
    {
        public static bool IsUiPanel(this UiManager.UiSectionRef sectionRef)
        {
            return sectionRef switch
            {
                UiManager.UiSectionRef.Section or
                    UiManager.UiSectionRef.Popup or
                    UiManager.UiSectionRef.HoverPopup
                    => true,
                _ => false,
            };
        }
    }
}
