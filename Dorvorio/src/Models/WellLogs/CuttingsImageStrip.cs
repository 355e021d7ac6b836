using Dorvorio.Pres.MapObjects.WellboreData;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// A merged photo strip of a well's cuttings, white or UV light, by file name and download URL.
    /// </summary>
    public class CuttingsImageStrip
    {
        public string FileName { get; }
        public string Url { get; }
        public CuttingsImageType ImageType { get; }

        public CuttingsImageStrip(string fileName, string url, CuttingsImageType imageType)
        {
            FileName = fileName;
            Url = url;
            ImageType = imageType;
        }
    }
}
