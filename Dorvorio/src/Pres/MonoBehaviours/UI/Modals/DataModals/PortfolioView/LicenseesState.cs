/*
 * Builds the display state for one asset's licensees from an AssetLicensees model. The constructor
 * copies the name, source and active flag, keeps one licensee per company name, and converts each
 * share to float. It then sets HasData and, only when at least one licensee exists, assigns each a
 * color from the singleton ColorManager's "Companies" set. Dispose clears listeners from HasData
 * only.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using System;
using System.Linq;
using UnityEngine;
using AssetLicensees = Dorvorio.Shared.Models.Generic.Assets.AssetLicensees;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class LicenseesState : IDisposable
    {
        public readonly string AssetName;
        public readonly string Source;
        public readonly BoolWatchable HasData = new BoolWatchable();
        public LicenseeShareState[] Licensees { get; }
        public BoolWatchable IsActive { get; } = new BoolWatchable(true);

        public LicenseesState(string assetName, AssetLicensees licensees, bool isActive)
        {
            AssetName = assetName;
            Source = licensees.Source;
            IsActive.Value = isActive;

            // DistinctBy keeps the first licensee for each company name, so [A 0.5, A 0.2, B 0.3]
            // becomes [A 0.5, B 0.3] and the second A share is dropped.
            var distinctLicensees = licensees.Licensees.DistinctBy(l => l.CompanyName).ToArray();
            if (distinctLicensees.Length != licensees.Licensees.Count)
            {
                // The logged list joins every company name, repeated or not.
                var duplicates = string.Join(", ", licensees.Licensees.Select(l => l.CompanyName));
                Debug.LogError($"{assetName} ({Source}) has duplicate licensees: {duplicates}");
            }

            Licensees = new LicenseeShareState[distinctLicensees.Length];
            for (var i = 0; i < distinctLicensees.Length; i++)
            {
                var licensee = distinctLicensees[i];
                Licensees[i] = new LicenseeShareState(licensee.CompanyName, (float)licensee.CompanyShare);
            }
            // HasData must be set before AssignColors, which returns early while it is false.
            RefreshHasData();
            AssignColors();
        }

        private void AssignColors()
        {
            if (!HasData.Value)
            {
                return;
            }
            var colorManager = Singleton<ColorManager>.Instance;
            static Color GetCompanyUnityColor(string company, ColorManager colorManager)
            {
                var companyColor = colorManager.GetColor("Companies", company);
                // An alpha of 1f gives an opaque color.
                return companyColor.ToUnityColor(1f);
            }
            foreach (var licensee in Licensees)
            {
                licensee.CompanyColor = GetCompanyUnityColor(licensee.CompanyName, colorManager);
            }
        }

        private void RefreshHasData()
        {
            HasData.Value = Licensees.Length > 0;
        }

        public void Dispose()
        {
            // IsActive keeps its listeners after Dispose.
            foreach (var watchable in new BoolWatchable[] { HasData })
            {
                watchable.RemoveAllListeners();
            }
        }
    }
}
