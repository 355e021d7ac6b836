using System;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Plain content identity: a content type and id.
    /// </summary>
    public class ContentModel : IContentModel
    {
        public string ContentType { get; }
        public Guid ContentId { get; }

        public ContentModel(string contentType, Guid contentId)
        {
            ContentType = contentType;
            ContentId = contentId;
        }
    }
}
