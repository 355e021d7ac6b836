namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import
{
    /// <summary>
    /// The UTM zone and datum an import's coordinates are given in.
    /// </summary>
    public class UtmZoneData
    {
        public int Zone { get; }
        public string Datum { get; }

        public UtmZoneData(int zone, string datum)
        {
            Zone = zone;
            Datum = datum;
        }
    }
}
