using System.Collections.Generic;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// A content entry read from Content/GetAll, with its files.
    /// </summary>
    public class Content
    {
        public string Id { get; }
        public List<ContentFile> Files { get; } = new List<ContentFile>();

        public Content(string id)
        {
            Id = id;
        }
    }
}
