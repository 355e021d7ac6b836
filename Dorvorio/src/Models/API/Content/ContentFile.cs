namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// A file of a Content entry.
    /// </summary>
    public class ContentFile
    {
        public string FileName { get; }
        public string Url { get; }

        public ContentFile(string fileName, string url)
        {
            FileName = fileName;
            Url = url;
        }
    }
}
