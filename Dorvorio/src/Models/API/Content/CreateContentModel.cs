/*
 * Immutable create-content body. The id is carried as a string rather than a Guid, and the public
 * and published flags are set independently by the constructor.
 */
namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Body of Content/Create.
    /// </summary>
    public class CreateContentModel
    {
        public string id { get; }
        public string contentType { get; }
        public bool isPublic { get; }
        public bool isPublished { get; }

        public CreateContentModel(string id, string contentType, bool isPublic, bool isPublished)
        {
            this.id = id;
            this.contentType = contentType;
            this.isPublic = isPublic;
            this.isPublished = isPublished;
        }
    }
}
