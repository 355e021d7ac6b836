/*
 * Checks the prospect Utils parsing helpers: comma decimals, unit stripping through a cleaner, and
 * fallbacks of NaN, 0, the empty string or a given value. The NOD namespace has its own Utils and
 * cleaner, which are checked once for the same null fallback.
 */
using System;
using Dorvorio.Shared.Models.NPD.Prospect;
using Xunit;

namespace Dorvorio.Tests.SharedModels
{
    /// <summary>
    /// How NpdProspectIoJsonNet reads a prospect's property values: numbers and text through the
    /// prospect Utils.
    /// </summary>
    public class ProspectValueTests
    {
        [Fact]
        public void ProspectNumbersAcceptCommaDecimalsAndUnits()
        {
            var cleaner = new StandardStringNumberCleaner(new[] { " m" });

            Assert.Equal(3.5, Utils.ParseDouble("3,5"));
            // The cleaner strips " m", so "250 m" reads as 250.
            Assert.Equal(250.0, Utils.ParseDouble("250 m", double.NaN, cleaner));
            Assert.True(double.IsNaN(Utils.ParseDouble(null)));
            Assert.Equal(0, Utils.ParseInt("two"));
            Assert.Equal(4, Utils.ParseInt(null, 4, cleaner));
            Assert.Equal(4, Shared.Models.NOD.Prospect.Utils.ParseInt(null, 4, new Shared.Models.NOD.Prospect.StandardStringNumberCleaner(new[] { " m" })));
            Assert.Equal(string.Empty, Utils.TryParseString(null));
        }
    }
}
