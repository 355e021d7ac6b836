/*
 * Carries an audit record's author, creation time and update time under the property names the
 * JSON uses, and can be built from an AuditInfo.
 */
using System;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.Generic.AuditInfo
{
    /// <summary>
    /// Wire form of AuditInfo, under the names the stored records use.
    /// </summary>
    public class AuditInfoDto
    {
        public string CreatedBy { get; }
        public DateTime DateCreated { get; }
        public DateTime LastUpdated { get; }

        /// <summary>
        /// JsonConstructor lets Newtonsoft fill the get-only properties through matching parameter
        /// names.
        /// </summary>
        [JsonConstructor]
        public AuditInfoDto(string createdBy, DateTime dateCreated, DateTime lastUpdated)
        {
            CreatedBy = createdBy;
            DateCreated = dateCreated;
            LastUpdated = lastUpdated;
        }

        /// <summary>
        /// Author maps to CreatedBy, and DateUpdated maps to LastUpdated.
        /// </summary>
        public AuditInfoDto(AuditInfo auditInfo)
            : this(auditInfo.Author, auditInfo.DateCreated, auditInfo.DateUpdated)
        {
        }
    }
}
