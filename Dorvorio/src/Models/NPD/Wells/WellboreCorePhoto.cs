using System;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A core photo as listed by the NPD FactPages; the title holds the depth interval, e.g.
    /// "2500-2510m". Read from CSV or from the JSON the content service stores.
    /// </summary>
    public class WellboreCorePhoto : IWellboreCorePhoto
    {
        public string WellboreName { get; }
        public int CoreNumber { get; }
        public string CorePhotoTitle { get; set; }
        public string ImageUrl { get; }
        public int WellboreNpdId { get; }
        public DateTime DateUpdated { get; }

        public WellboreCorePhoto(string wellboreName, int coreNumber, string corePhotoTitle, string imageUrl,
            int wellboreNpdId, DateTime dateUpdated)
        {
            WellboreName = wellboreName;
            CoreNumber = coreNumber;
            CorePhotoTitle = corePhotoTitle;
            ImageUrl = imageUrl;
            WellboreNpdId = wellboreNpdId;
            DateUpdated = dateUpdated;
        }
    }
}
