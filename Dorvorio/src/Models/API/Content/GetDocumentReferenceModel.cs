using Dorvorio.Models.Media;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a document-reference search: the references attached to a content item.
    /// </summary>
    public class GetDocumentReferenceModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public DocumentReference[] result { get; set; }
    }
}
