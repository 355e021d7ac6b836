namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// One file of a content entry, with the URL it can be downloaded from.
    /// </summary>
    public class File
    {
        public string fileName { get; set; }
        public string url { get; set; }
    }
}
