/*
 * Read-only audit record: owning tenant, plus who created and last modified something, and when.
 */
using System;

namespace Dorvorio.Models.AuditInfo
{
    public interface IAuditInfo
    {
        int TenantId { get;}
        DateTime CreationTime { get; }
        int CreatorUserId { get; }
        DateTime LastModificationTime { get; }
        int LastModifierUserId { get; }
    }
}
