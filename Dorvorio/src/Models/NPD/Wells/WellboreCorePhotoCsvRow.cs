namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// Column names of the NPD FactPages core photo CSV; the reader looks fields up by these names.
    /// </summary>
    public class WellboreCorePhotoCsvRow
    {
        public string wlbName;
        public string wlbCoreNumber;
        public string wlbCorePhotoTitle;
        public string wlbCorePhotoImgUrl;
        public string wlbCorePhotoDateUpdated;
        public string wlbNPDID_wellbore;
    }
}
