using System;

namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    /// <summary>
    /// An interface to implement an object that contains a reference to another DataModel equipped with a UUID ContentId and a ContentType
    /// </summary>
    public interface IContentReference
    {
        /// <summary>
        /// These four values identify the object being referred to, mirroring IContentModel on the
        /// target.
        /// </summary>
        string ReferenceContentType { get; }
        Guid ReferenceContentId { get; }
        string ReferenceDataType { get; }

        /// <summary>
        /// A display name, carried so the target need not be loaded to show it.
        /// </summary>
        string ReferenceContentName { get; }
    }
}
