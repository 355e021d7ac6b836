using System;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.Generic.AuditInfo
{
    /// <summary>
    /// Who made an object and when, and when it was last changed. MarkModified is hooked to the
    /// owner's change events.
    /// </summary>
    public class AuditInfo
    {
        public string Author { get; }
        public DateTime DateCreated { get; }
        public DateTime DateUpdated { get; private set; }

        [JsonConstructor]
        public AuditInfo(string author, DateTime dateCreated, DateTime dateUpdated)
        {
            Author = author;
            DateCreated = dateCreated;
            DateUpdated = dateUpdated;
        }

        public AuditInfo(AuditInfoDto dto)
            : this(dto.CreatedBy, dto.DateCreated, dto.LastUpdated)
        {
        }

        /// <summary>
        /// Stamps the current local time as the last change.
        /// </summary>
        public void MarkModified()
        {
            DateUpdated = DateTime.Now;
        }

        public override string ToString()
        {
            return $"Created by {Author} {DateCreated.ToShortDateString()}, last modified {DateUpdated.ToShortDateString()}";
        }
    }
}
