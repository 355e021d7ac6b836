namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The Norog (Norwegian Oil and Gas) reports attached to a wellbore. Nothing is fetched for
    /// them yet; the collection only knows its wellbore.
    /// </summary>
    public class NorogDataCollection
    {
        private readonly Wellbore _wellbore;

        public NorogDataCollection(Wellbore wellbore)
        {
            _wellbore = wellbore;
        }
    }
}
