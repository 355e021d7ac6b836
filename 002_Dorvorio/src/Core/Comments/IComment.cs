using System;

namespace Dorvorio.Core.Comments
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    /// <summary>
    /// A text comment on one map object, with who wrote it and when.
    /// </summary>
    public interface IComment
    {
        Guid ContentId { get; }
        Guid MapObjectId { get; }
        string CommentText { get; }
        AuditInfo AuditInfo { get; }
    }
}
