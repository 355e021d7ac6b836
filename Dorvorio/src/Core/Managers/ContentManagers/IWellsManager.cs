/*
 * Declares well metadata access in two styles. Local data is loaded from strings for exploration,
 * development and other wells, then queried by wellbore name. Cloud fetches go by Guid and hand
 * their results to callbacks, and GetWellMetadataFromCloud is the only one of these that also
 * takes onFailed. WellSprite maps an int symbol id to a Unity Sprite.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Models.NPD.Wells;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Common;
using UnityEngine;

/*
Interface for managing metadata for wells, ie. symbols on the map and properties for the info panel on
the map.
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IWellsManager
    {
        Action OnCorePhotosUpdated { get; set; }
        Action<Guid[]> OnWellDataLoaded { get; set; }
        void LoadExplorationWellsFromStream(string source);
        void LoadDevelopmentWellsFromStream(string source);
        void LoadOtherWellsFromStream(string source);
        List<IWellboreCore> GetCoreForWell(string wellboreName);
        List<IWellboreCorePhoto> GetCorePhotosForWell(string wellboreName);
        void GetCorePhotosFromCloud(Guid id, Action<List<IWellboreCorePhoto>> onLoaded);
        void GetCoresFromCloud(Guid id, Action<List<IWellboreCore>> onLoaded);
        void GetCasingsFromCloud(Guid id, Action<List<IWellboreCasingAndLot>> onLoaded);
        List<IWellMetadata> GetWellboreMetadataForWell(string wellboreName);

        void GetWellMetadataFromCloud(Guid id, Action<List<WellMetadata>> onLoaded, Action onFailed);
        string[] AvailableWellAttributes { get; }
        Dictionary<string, string> PrettierAttributes { get; }
        List<string[]> GetWellHistory(string wellboreName);
        Sprite WellSprite(int symbolId);
    }
}
