/*
 * Settable copy of an IProfileSet's id, name, description and audit info. ContentType is fixed to
 * the profile set type by its initialiser.
 */
using System;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.ProductionProfiles;

namespace Dorvorio.Core.Portfolio
{
    /// <summary>
    /// Stored form of a profile set (its MetaData.json).
    /// </summary>
    public class ProfileSetDto
    {
        public string ContentType { get; set; } = ContentTypeConstants.ProductionProfileSet;
        public Guid ContentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public AuditInfoDto AuditInfo { get; set; }

        /// <summary>
        /// Empty constructor for a serializer to fill through the setters.
        /// </summary>
        public ProfileSetDto()
        {
        }

        public ProfileSetDto(IProfileSet profileSet)
        {
            ContentId = profileSet.ContentId;
            Name = profileSet.Name;
            Description = profileSet.Description;
            // Null audit info stays null rather than becoming an empty AuditInfoDto.
            AuditInfo = profileSet.AuditInfo != null ? new AuditInfoDto(profileSet.AuditInfo) : null;
        }
    }
}
