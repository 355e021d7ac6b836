/*
 * Production sort keys with explicit values 0 to 8; ProfileSetName is 0 and so the default.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    public enum ProdSortType
    {
        ProfileSetName = 0,
        ProfileName = 1,
        ResourceClassName = 2,
        SheetNumber = 3,
        Owner = 4,
        YearRange = 5,
        DateUpdated = 6,
        FileName = 7,
        Source = 8
    }
}
