/*
 * Builds production profiles from year and oil pairs and checks how ProfileState judges them. Year
 * order and uniqueness decide HasError, and YearRange spans only the years with non-zero
 * production.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Shared.Models.Generic.Currency;
using Dorvorio.Shared.Models.Generic.Time;
using Dorvorio.Shared.Models.ProductionProfiles;
using Xunit;

namespace Dorvorio.Tests.Portfolio
{
    /// <summary>
    /// The portfolio view's check of a production profile's years before it is plotted.
    /// </summary>
    public class ProfileStateTests
    {
        /// <summary>
        /// Rows are added in the given order. Oil is passed as both the first and the last value,
        /// with zero for the three values between them.
        /// </summary>
        private static ProductionProfile Profile(params (int Year, double Oil)[] rows)
        {
            var profile = new ProductionProfile("NpdField", Guid.NewGuid(), "Field", "JOHAN SVERDRUP", "Dorvorio", "profiles.xlsx",
                "Profil_1", "Phase 2", TimeUnit.Years, CurrencyCode.NOK, CurrencyUnit.Millions, ResourceClass.Four,
                ProjectCategory.LinFuture, null, Guid.NewGuid());
            foreach (var (year, oil) in rows) profile.AddProductionValues(year, oil, 0, 0, 0, oil);
            return profile;
        }

        [Fact]
        public void YearRangeSpansNonZeroYearsAndShuffledOrRepeatedYearsAreErrors()
        {
            var state = new ProfileState(Profile((2024, 0), (2025, 1.5), (2026, 2.0), (2027, 0)));
            Assert.True(state.HasDataAndIsValid);
            // Zero years at either end are left out: 2024 and 2027 have 0, so the range is 2025 to
            // 2026.
            Assert.Equal((2025, 2026), (state.YearRange.Min, state.YearRange.Max));

            // Years that go backwards are an error, and a state with an error has no YearRange.
            var shuffled = new ProfileState(Profile((2021, 1), (2020, 1)));
            Assert.True(shuffled.HasError);
            Assert.False(shuffled.HasDataAndIsValid);
            Assert.Null(shuffled.YearRange);

            // A repeated year is an error as well.
            Assert.True(new ProfileState(Profile((2020, 1), (2020, 2))).HasError);
        }
    }
}
