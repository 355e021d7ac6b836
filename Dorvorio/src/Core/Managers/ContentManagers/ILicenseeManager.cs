/*
 * Fetches licensees for a MapObject, passing an AssetLicensees array and a bool flag to onFinished
 * rather than returning them.
 */
using System;
using Dorvorio.Pres.MapObjects;
using UnityEngine; 
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using AssetLicensees = Dorvorio.Shared.Models.Generic.Assets.AssetLicensees;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface ILicenseeManager
    {
        void GetLicenseesForMapObject(MapObject mapObject, Action<AssetLicensees[], bool> onFinished);
    }
}
