/*
 * Holds the text of a comment keyed by a content id and a map-object id, reported under the
 * content type "Comment". It is built from explicit values or from a transfer object, and
 * CreateComment later replaces the text and restamps the audit info with the session user's name.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.Comments;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.Comments
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    public class Comment : IComment, IContentModel
    {
        public string ContentType => "Comment";
        public Guid ContentId { get; }
        public Guid MapObjectId { get; }
        public string CommentText { get; private set; }
        public AuditInfo AuditInfo { get; private set; }

        public Comment(Guid contentId, Guid mapObjectId, string commentText, AuditInfo auditInfo)
        {
            ContentId = contentId;
            MapObjectId = mapObjectId;
            CommentText = commentText;
            AuditInfo = auditInfo;
        }

        public Comment(CommentDto dto)
        {
            ContentId = dto.ContentId;
            MapObjectId = dto.MapObjectId;
            CommentText = dto.CommentText;
            // A new AuditInfo is built from the DTO's creator and dates, so both dto and
            // dto.AuditInfo must be non-null.
            AuditInfo = new AuditInfo(dto.AuditInfo.CreatedBy, dto.AuditInfo.DateCreated, dto.AuditInfo.LastUpdated);
        }

        public void CreateComment(string text)
        {
            CommentText = text;
            // Both dates take the local time, and the creator is overwritten too, so calling this
            // on an existing comment resets who created it and when; the session must have a
            // current user.
            AuditInfo = new AuditInfo(SessionManager.Instance.CurrentUserInfo.Name, DateTime.Now, DateTime.Now);
        }
    }
}
