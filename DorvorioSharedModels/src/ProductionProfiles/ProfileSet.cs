/*
 * Stores the name, description, id and audit info of a group of production profiles. The DTO
 * constructor delegates to the main one and passes null when the DTO has no AuditInfo. The id and
 * audit info are fixed after construction, while the name and description can be updated. ToString
 * returns Name.
 */
using System;
using Dorvorio.Core.Portfolio;
using Dorvorio.Shared.Models.Generic.AuditInfo;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// A named group of production profiles; profiles point to it by its ContentId.
    /// </summary>
    public class ProfileSet : IProfileSet
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public Guid ContentId { get; }
        public AuditInfo AuditInfo { get; }

        public ProfileSet(string name, string description, Guid contentId, AuditInfo auditInfo)
        {
            Name = name;
            Description = description;
            ContentId = contentId;
            AuditInfo = auditInfo;
        }

        public ProfileSet(ProfileSetDto dto)
            : this(dto.Name, dto.Description, dto.ContentId, dto.AuditInfo != null ? new AuditInfo(dto.AuditInfo) : null)
        {
        }

        public void UpdateName(string name) => Name = name;
        public void UpdateDescription(string description) => Description = description;

        public override string ToString() => Name;
    }
}
