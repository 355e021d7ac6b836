/*
 * Serializable form of a comment attached to a map object, whose content type is the fixed string
 * Comment. It can be built from raw fields with audit info, from a Comment, or by JSON
 * deserialization. The first two convert the audit info to AuditInfoDto, and the JSON path takes
 * an AuditInfoDto as it is.
 */
using System;
using Dorvorio.Core.Comments;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;

namespace Dorvorio.Models.Comments
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    public class CommentDto : IContentModel
    {
        public string ContentType => "Comment";
        /// <summary>
        /// ContentId and MapObjectId are get-only, so only the constructors can set them.
        /// </summary>
        public Guid ContentId { get; }
        public Guid MapObjectId { get; }

        public string CommentText { get; set; }

        public AuditInfoDto AuditInfo { get; set; }

        public CommentDto(Guid contentId, Guid mapObjectId, string commentText, AuditInfo auditInfo)
        {
            ContentId = contentId;
            MapObjectId = mapObjectId;
            CommentText = commentText;
            AuditInfo = new AuditInfoDto(auditInfo);
        }
        
        /// <summary>
        /// Newtonsoft.Json deserializes through this overload, matching JSON properties to
        /// parameters by name. The audit object arrives already in DTO form.
        /// </summary>
        [JsonConstructor]
        public CommentDto(Guid contentId, Guid mapObjectId, string commentText, AuditInfoDto auditInfo)
        {
            ContentId = contentId;
            MapObjectId = mapObjectId;
            CommentText = commentText;
            AuditInfo = auditInfo;
        }

        public CommentDto(Comment comment)
        {
            ContentId = comment.ContentId;
            MapObjectId = comment.MapObjectId;
            CommentText = comment.CommentText;
            AuditInfo = new AuditInfoDto(comment.AuditInfo);
        }
    }
}
