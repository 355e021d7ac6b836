/*
 * Turns objects and strings into Guid values, either strictly or with Guid.Empty on failure.
 */
using System;
using Sirenix.Utilities;

namespace Dorvorio.Core.Util
{
    public static class GuidExtensions
    {
        public static Guid ToGuid(this object obj) => Guid.Parse(obj.ToString());

        public static Guid TryParse(this string idString)
        {
            if (idString.IsNullOrWhitespace()) return Guid.Empty;
            // Blank or unparsable text gives Guid.Empty, which a caller cannot tell apart from
            // text that parses to that value.
            return Guid.TryParse(idString, out var result) ? result : Guid.Empty;
        }
    }
}
