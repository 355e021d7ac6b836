using System;

namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    /// <summary>
    /// A plain reference to a content object by its type, id, data type and display name.
    /// </summary>
    public class ContentReference : IContentReference
    {
        public string ReferenceContentType { get; }
        public Guid ReferenceContentId { get; }
        public string ReferenceDataType { get; }
        public string ReferenceContentName { get; }

        public ContentReference(string contentType, Guid contentId, string dataType, string contentName)
        {
            ReferenceContentType = contentType;
            ReferenceContentId = contentId;
            ReferenceDataType = dataType;
            ReferenceContentName = contentName;
        }
    }
}
