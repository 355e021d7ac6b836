using System;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// The unparsed text of a downloaded file, with the content it belongs to.
    /// </summary>
    public class RawFileData
    {
        public Guid ContentId { get; }
        public string FileName { get; }
        public string Text { get; }

        public RawFileData(Guid contentId, string fileName, string text)
        {
            ContentId = contentId;
            FileName = fileName;
            Text = text;
        }
    }
}
