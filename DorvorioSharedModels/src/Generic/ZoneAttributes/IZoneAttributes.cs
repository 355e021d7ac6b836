/*
 * Contract for a set of zone attributes tied to referenced content, with its source and zone case.
 */
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.Generic.ZoneAttributes;

public interface IZoneAttributes : IContentReference
{
    string Source { get; }
    string ZoneCase { get; set; }
    List<ZoneAttribute> ZoneAttributeValues { get; }
}
