/*
 * Holds what the portfolio view knows about one map asset: its profile sets with their profiles,
 * its licensee shares, per-tab plot models, and watchable loading and error flags. For NPD
 * prospect assets, the constructor starts a cloud load of the raw prospect. The callback turns the
 * prospect's probability into a whole-number Pg percentage and pushes it into every profile's
 * risking percentage. AssignProfileSets has to run before AddProfile, because AddProfile looks up
 * its set in Profiles. Dispose removes the loading listeners and disposes the profile and share
 * states the asset holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.NPD.Prospect;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class AssetData : IHierarchyItemContent, IDisposable
    {
        public readonly MapObject Asset;

        /// <summary>
        /// Keyed by profile set; each list is filled through AddAlphabetically in AddProfile.
        /// </summary>
        public Dictionary<ProfileSetState, List<ProfileState>> Profiles = new Dictionary<ProfileSetState, List<ProfileState>>();


        public readonly BoolWatchable IsLoadingProfiles = new BoolWatchable(true);
        public readonly BoolWatchable IsLoadingShares = new BoolWatchable(true);
        public readonly BoolWatchable IsLoading = new BoolWatchable(true);
        public readonly BoolWatchable HasError = new BoolWatchable();

        public readonly Dictionary<string, AxisGraphModel[]> ElementPlotModels = new Dictionary<string, AxisGraphModel[]>();
        public readonly Dictionary<string, AxisGraphModel[]> CompanyPlotModels = new Dictionary<string, AxisGraphModel[]>();

        public LicenseesState[] Shares { get; private set; }
        public float? ProspectPgPercentage { get; private set; }
        internal int SharesLoadRetries;
        internal int ProfileSetsLoadRetries;
        internal int ProfilesLoadRetries;

        /// <summary>
        /// True only when there is at least one set and some profile in some set reports valid
        /// data; sets that hold only empty lists count as no profile data.
        /// </summary>
        public bool HasProfileData =>
            Profiles.Count > 0 && Profiles.Values.HasAny(s => s.HasAny(p => p.HasDataAndIsValid));

        public bool HasShareData => Shares.HasContent();
        public bool HasDataAndIsValid => HasProfileData;

        public AssetData(MapObject asset)
        {
            Asset = asset;
            if (Asset.DataType == Shared.Models.Internal.DataManagement.DataType.NpdProspect)
            {
                DataManagerFactory.GetProspectManager().GetNpdProspectRawFromCloud(Asset.ContentId, OnProspectDataLoaded);
            }

            // IsLoading is derived from both source flags, so it stays true until profiles and
            // shares have both finished loading.
            IsLoadingProfiles.OnValueChanged += RefreshIsLoading;
            IsLoadingShares.OnValueChanged += RefreshIsLoading;
        }


        private void RefreshIsLoading()
        {
            IsLoading.Value = IsLoadingProfiles || IsLoadingShares;
        }


        internal void InitAvailableTabs(string[] tabs)
        {
            foreach (string tab in tabs)
            {
                // Each tab starts mapped to null; Dictionary.Add throws ArgumentException if a tab
                // is listed twice or the method is called again with the same tabs.
                ElementPlotModels.Add(tab, null);
                CompanyPlotModels.Add(tab, null);
            }
        }

        internal void AssignProfileSets(ProfileSetState[] profileSet)
        {
            // Replaces any earlier sets, and each new set starts with an empty profile list for
            // AddProfile to fill.
            Profiles.Clear();
            foreach (var setState in profileSet)
            {
                Profiles.Add(setState, new List<ProfileState>());
            }
        }


        public void AddProfile(ProfileSetState setState, ProfileState profileState)
        {
            // The dictionary indexer throws KeyNotFoundException for a set not passed to
            // AssignProfileSets. After each add, an already loaded Pg is written again into every
            // profile of every set, not only the new one.
            Profiles[setState].AddAlphabetically(profileState);
            AssignPgToProfiles();
        }

        internal void AssignShares(LicenseesState[] shares)
        {
            Shares = shares;
        }

        private void OnProspectDataLoaded(Shared.Models.NPD.Prospect.INpdProspect prospect, bool success)
        {
            // A failed load leaves ProspectPgPercentage null, so the Pg button stays hidden and
            // profiles keep their risking values.
            if (!success)
            {
                return;
            }

            // Pg is TotalCase when that is nonzero, otherwise the product of the four component
            // probabilities; for example 0.5 × 0.8 × 1 × 0.9 gives 0.36.
            double prospectTotalP = 1;

            if (prospect.Probability.TotalCase != 0)
            {
                prospectTotalP = prospect.Probability.TotalCase;
            }
            else
            {
                prospectTotalP = prospect.Probability.ReservoirP1 * prospect.Probability.TrapP2 * prospect.Probability.ChargeP3 * prospect.Probability.RetentionP4;
            }

            // Scaled to percent and rounded to a whole number: 0.36 becomes 36 and 0.234 becomes
            // 23. A total of zero or below leaves the percentage null, so no Pg is applied.
            ProspectPgPercentage = prospectTotalP > 0 ? Mathf.Round((float)prospectTotalP * 100) : null;

            if (ProspectPgPercentage.HasValue)
            {
                AssignPgToProfiles();
            }
        }

        /// <summary>
        /// Overwrites the risking percentage of every profile in every set with the prospect Pg,
        /// and does nothing until the prospect has loaded with a positive probability. The Pg
        /// button in HierarchyItemUi also calls this.
        /// </summary>
        public void AssignPgToProfiles()
        {
            if (!ProspectPgPercentage.HasValue)
            {
                return;
            }

            foreach (var profileSetState in Profiles.Values)
            {
                foreach (ProfileState profileState in profileSetState)
                {
                    profileState.RiskingPercentage.Value = (float)ProspectPgPercentage;
                }
            }
        }


        public void Dispose()
        {
            ElementPlotModels.Clear();
            CompanyPlotModels.Clear();

            var watchables = new IWatchable[] { IsLoading, IsLoadingProfiles, IsLoadingShares };
            foreach (var watchable in watchables)
            {
                watchable.RemoveAllListeners();
            }

            // Each profile list is emptied after its states are disposed, while the set keys stay
            // in Profiles.
            foreach (var profileSet in Profiles.Values)
            {
                foreach (var profileState in profileSet)
                {
                    profileState.Dispose();
                }

                profileSet.Clear();
            }

            if (Shares != null)
            {
                foreach (var licensee in Shares)
                {
                    licensee.Dispose();
                }
            }
        }


        public override string ToString()
        {
            // Total number of profiles across all sets.
            int profileCount = Profiles.Count > 0 ? Profiles.Values.Select(l => l.Count).Sum() : 0;
            return $"{Asset}: has shares: {Shares.HasContent()}, profiles: {profileCount}";
        }
    }
}
