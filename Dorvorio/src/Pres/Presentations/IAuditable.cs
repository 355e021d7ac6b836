/*
 * Exposes audit information for the implementing object.
 */
using Dorvorio.Shared.Models.Generic.AuditInfo;

namespace Dorvorio.Pres.Presentations
{
    public interface IAuditable
    {
        AuditInfo AuditInfo { get; }
    }
}
