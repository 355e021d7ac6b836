using System;

namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    /// <summary>
    /// An interface to implement an object that contains a UUID identifier ContentId and a ContentType
    /// </summary>
    public interface IContentModel
    {
        /// <summary>
        /// ContentType and ContentId together identify one stored object.
        /// </summary>
        string ContentType { get; }
        Guid ContentId { get; }
    }
}
