/*
 * Wraps profile sets and production profiles with the view state a hierarchy shows.
 * ProfileSetState holds a set, its list of asset data and a loading flag, and reports data when
 * any asset's profiles under this set state have valid data. ProfileState checks the year lists of
 * each present data series when it is built and, if all pass, works out the span of years holding
 * non-zero values. It also builds a sort key from file name, padded sheet number and profile name.
 * Dispose on either type removes the listeners from its watchables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Shared.Models.ProductionProfiles;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class ProfileSetState : IHierarchyItemContent, IDisposable
    {
        public readonly ProfileSet Set;

        /// <summary>
        /// Recomputed on every read by scanning all assets.
        /// </summary>
        public bool HasDataAndIsValid => GetHasData();
        
        public readonly List<AssetData> Assets = new List<AssetData>();

        /// <summary>
        /// Starts true until loading is marked done.
        /// </summary>
        public readonly BoolWatchable IsLoading = new BoolWatchable(true);

        public ProfileSetState(ProfileSet set)
        {
            Set = set;
        }

        private bool GetHasData()
        {
            foreach (AssetData asset in Assets)
            {
                // Returns true as soon as one profile under this set in any asset has valid data;
                // an empty Assets list gives false.
                if (asset.Profiles[this].HasAny(p => p.HasDataAndIsValid)) return true;
            }

            return false;
        }

        public void Dispose()
        {
            IsLoading.RemoveAllListeners();
        }
        
        public override string ToString()
        {
            // Gives an empty string when there is no set.
            return Set?.Name ?? "";
        }
    }
    
    /// <summary>
    ///     Keeps track of basic state on a profile
    /// </summary>
    public class ProfileState : IHierarchyItemContent, IDisposable, IComparer<ProfileState>, IComparable<ProfileState>
    {
        public BoolWatchable IsActive { get; } = new BoolWatchable(true);
        public readonly ProductionProfile Profile;
        public readonly IntRange YearRange;
        private readonly bool _hasData;
        
        /// <summary>
        /// Starts at 100.
        /// </summary>
        public readonly FloatWatchable RiskingPercentage = new FloatWatchable(100);

        public bool HasDataAndIsValid => _hasData && !HasError;

        public bool HasError { get; private set; }

        public ProfileState(ProductionProfile profile)
        {
            Profile = profile;

            _hasData = profile.HasData();
            // Without data, HasError stays false and YearRange stays null.
            if (!_hasData) return;

            // Each present series is validated, and one failing series flags the whole profile.
            if (profile.HasProductionData()) ValidateYears(profile.ProductionValues.TimeValues);
            if (profile.HasCashFlowData()) ValidateYears(profile.CashFlowValues.TimeValues);
            if (profile.HasEmissionsData()) ValidateYears(profile.EmissionValues.TimeValues);
            // A profile with invalid years keeps a null YearRange.
            if (HasError) return;

            // Sentinels that any included year replaces; GetYearRange widens them across all three
            // series.
            int minYear = int.MaxValue;
            int maxYear = int.MinValue;
            if (profile.HasProductionData())
            {
                GetYearRange(profile.ProductionValues.TimeValues, new[]
                {
                    profile.ProductionValues.SummaryValuesBase, profile.ProductionValues.OilValuesBase,
                    profile.ProductionValues.GasValuesBase, profile.ProductionValues.NglValuesBase, 
                    profile.ProductionValues.CondensateValuesBase
                }, ref minYear, ref maxYear);
            }
            
            if (profile.HasCashFlowData())
            {
                GetYearRange(profile.CashFlowValues.TimeValues, new[]
                {
                    profile.CashFlowValues.CapexValuesBase, profile.CashFlowValues.OpexValuesBase, 
                    profile.CashFlowValues.PostTaxCashFlowValuesBase, profile.CashFlowValues.RevenueValuesBase,
                    profile.CashFlowValues.TaxPayableValuesBase
                }, ref minYear, ref maxYear);
            }
            
            if (profile.HasEmissionsData())
            {
                GetYearRange(profile.EmissionValues.TimeValues, new[]
                {
                    profile.EmissionValues.Co2DischargeTotal, profile.EmissionValues.NoxDischargeTotal
                }, ref minYear, ref maxYear);
            }

            // Null when no year in any series had a non-zero value, for example when every value
            // is zero.
            YearRange = minYear != int.MaxValue && maxYear != int.MinValue ? new IntRange(minYear, maxYear) : null;
        }

        private void ValidateYears(List<int> years)
        {
            // The OR keeps an error found in an earlier series even if this one passes.
            HasError |= !ValidateYearsInternal();
            
            bool ValidateYearsInternal()
            {
                // First check for duplicate years
                if (years.Distinct().Count() != years.Count)
                {
                    LogValidationError("Profile has duplicate years");
                    return false;
                }

                // Then check for shuffled years
                int[] validatedYears = years.OrderBy(y => y).ToArray();
                for (int i = 0; i < years.Count; i++)
                {
                    if (years[i] == validatedYears[i]) continue;

                    LogValidationError("Profile has shuffled years");
                    return false;
                }

                return true;
            }

            void LogValidationError(string message)
            {
                string fullYears = string.Join(", ", years);
                Debug.LogError($"{message}: {fullYears}\n{Profile.Name}\nContentId: {Profile.ContentId}\n");
            }
        }

        /// <summary>
        ///     Gets the year range (min and max) where one of the provided data values holds a non-zero value.
        /// </summary>
        private static void GetYearRange(List<int> years, List<double>[] dataCollections, ref int minYear, ref int maxYear)
        {
            // A null year list leaves min and max unchanged.
            if (years == null) return;

            for (int i = 0; i < years.Count; i++)
            {
                // Only include these years that have at least one non-zero value across all profile types
                bool shouldInclude = false;
                foreach (List<double> dataCollection in dataCollections)
                {
                    // Each series is indexed by the year position, so each must be at least as
                    // long as the year list. For years 2020–2022, oil 0, 5, 0 and gas 0, 0, 3,
                    // only 2021 and 2022 count, giving 2021 to 2022.
                    if (dataCollection[i] == 0) continue;

                    shouldInclude = true;
                    break;
                }

                if (!shouldInclude) continue;

                int currentYear = years[i];
                if (currentYear < minYear) minYear = currentYear;
                if (currentYear > maxYear) maxYear = currentYear;
            }
        }

        public string GetSortName()
        {
            const int requiredDigitCount = 3;

            string sortName = "";

            sortName += Profile.OriginalFileName;

            if (!float.IsNaN(Profile.SheetNumber))
            {
                // Pads the sheet number to three characters so it sorts as text, e.g. 7 becomes
                // "007"; "7.5" is already three characters and gets no zeros, and longer numbers
                // get none.
                int countDifference = requiredDigitCount - Profile.SheetNumber.ToString().Length;
                for (int i = 0; i < countDifference; i++)
                {
                    sortName += '0';
                }
            }

            // Appended even when the sheet number is NaN; only the padding is skipped.
            sortName += $"{Profile.SheetNumber}: ";
            sortName += Profile.Name;
            
            return sortName;
        }

        public void Dispose()
        {
            IsActive.RemoveAllListeners();
            RiskingPercentage.RemoveAllListeners();
        }

        public override string ToString()
        {
            return $"{Profile?.Name}, has data + is valid: {HasDataAndIsValid}";
        }

        public int Compare(ProfileState x, ProfileState y)
        {
            // Nulls sort before any profile; otherwise sort names are compared ordinally, so case
            // matters.
            if (ReferenceEquals(x, y)) return 0;
            if (ReferenceEquals(y, null)) return 1;
            if (ReferenceEquals(x, null)) return -1;

            return string.Compare(x.GetSortName(), y.GetSortName(), StringComparison.Ordinal);
        }

        public int CompareTo(ProfileState other)
        {
            return Compare(this, other);
        }
    }
}
