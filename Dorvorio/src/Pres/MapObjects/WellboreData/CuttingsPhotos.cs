namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The cuttings photo strips (white and UV light) attached to a wellbore.
    /// </summary>
    public class CuttingsPhotos
    {
        public CuttingsPhotos(Wellbore wellbore)
        {
        }
    }
}
