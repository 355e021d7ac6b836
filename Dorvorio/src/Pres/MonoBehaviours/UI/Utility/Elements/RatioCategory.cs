/*
 * Ratio categories; NotSet is 0 and so the default.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements
{
    public enum RatioCategory
    {
        NotSet,
        Sand,
        ShaleCarbonate,
        BiogenicProd,
        OrganicPres,
        ProvDeposit
    }
}
