namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The Norog (Norwegian Oil and Gas) reports attached to a wellbore. Nothing is fetched for
    /// them yet.
    /// </summary>
    public class NorogDataCollection
    {
        public NorogDataCollection(Wellbore wellbore)
        {
        }
    }
}
