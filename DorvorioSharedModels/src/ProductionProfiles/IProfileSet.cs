/*
 * Named, described profile set with a Guid ContentId that also implements IAuditable. Its name and
 * description change only through the two Update methods.
 */
using System;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Pres.Presentations;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    public interface IProfileSet : IAuditable
    {
        string Name { get; }
        string Description { get; }
        Guid ContentId { get; }

        void UpdateName(string name);
        void UpdateDescription(string description);
    }
}
