/*
 * Declares one callback-based lookup: GetLicenseesFromCloud hands a List of strings to onLoaded
 * instead of returning it, so callers continue inside that callback.
 */
using System;
using System.Collections.Generic;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Common;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.ProductionProfiles;
using Newtonsoft.Json;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface ILicenceManager
    {
        void GetLicenseesFromCloud(Action<List<string>> onLoaded);
    }
}
