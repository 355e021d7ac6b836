using Dorvorio.Models.Media;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a document-reference search: the references attached to a content item.
    /// </summary>
    public class GetDocumentReferenceModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public DocumentReference[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
