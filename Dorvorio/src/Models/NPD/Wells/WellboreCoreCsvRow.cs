namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// Column names of the NPD FactPages wellbore core CSV; the reader looks fields up by these
    /// names.
    /// </summary>
    public class WellboreCoreCsvRow
    {
        public string wlbName;
        public string wlbCoreNumber;
        public string wlbCoreIntervalTop;
        public string wlbCoreIntervalBottom;
        public string wlbCoreIntervalUom;
        public string wlbTotalCoreLength;
        public string wlbNumberOfCores;
        public string wlbCoreSampleAvailable;
        public string wlbCoreDateUpdated;
        public string wlbNPDID_wellbore;
        public string datesyncNPD;
    }
}
