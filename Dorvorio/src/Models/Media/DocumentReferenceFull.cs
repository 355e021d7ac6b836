using System;

namespace Dorvorio.Models.Media
{
    /// <summary>
    /// A document attached to a content item, as the client shows and downloads it.
    /// </summary>
    public class DocumentReferenceFull
    {
        /// <summary>
        /// Id of the document's own (DocRef) content.
        /// </summary>
        public Guid ContentId { get; }
        public Guid ReferenceContentId { get; }
        public string Name { get; }
        public string Url { get; }
        public string Extension { get; }
        public string Tag { get; }
        public string Source { get; }

        public DocumentReferenceFull(DocumentReference reference)
        {
            ContentId = reference.ContentId;
            ReferenceContentId = reference.ReferenceContentId;
            Name = reference.DocumentName;
            Url = reference.DocumentUrl;
            Extension = reference.Extension;
            Tag = reference.DocumentTag;
            Source = reference.DocumentSource;
        }
    }
}
