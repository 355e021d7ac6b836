using System;

namespace Dorvorio.Models.Media
{
    /// <summary>
    /// Link from a content item to a document file, stored as the DocRef item of its own content.
    /// Searches for documents return these, with ContentId set to the DocRef content.
    /// </summary>
    public class DocumentReference
    {
        public Guid ContentId { get; set; }
        public string ReferenceContentType { get; set; }
        public Guid ReferenceContentId { get; set; }
        public string ReferenceDataType { get; set; }
        public string ReferenceContentName { get; set; }
        public string DocumentName { get; set; }
        public string DocumentUrl { get; set; }
        /// <summary>
        /// With the dot, e.g. ".pdf".
        /// </summary>
        public string Extension { get; set; }
        public string DocumentTag { get; set; }
        public string DocumentSource { get; set; }

        public DocumentReference()
        {
        }

        public DocumentReference(string referenceContentType, Guid referenceContentId, string referenceDataType,
            string referenceContentName, string documentName, string documentUrl, string extension, string documentTag,
            string documentSource)
        {
            ReferenceContentType = referenceContentType;
            ReferenceContentId = referenceContentId;
            ReferenceDataType = referenceDataType;
            ReferenceContentName = referenceContentName;
            DocumentName = documentName;
            DocumentUrl = documentUrl;
            Extension = extension;
            DocumentTag = documentTag;
            DocumentSource = documentSource;
        }
    }
}
