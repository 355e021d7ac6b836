/*
 * Well data contract: three loaders take source text per well category, and the local lookups for
 * cores, core photos, metadata and operator history take a wellbore name. The cloud fetches
 * instead take a Guid, return void and deliver their lists through a callback. OnWellDataLoaded
 * carries an array of Guids, while OnCorePhotosUpdated carries no data, so listeners must read
 * photos back themselves.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Models.NPD.Wells;

namespace Dorvorio.Core.NPD.Wells
{
    /// <summary>
    /// Wellbore manager is responsible for:
    /// 1. Loading wellbore data from raw files into wellbore collections
    /// 2. Loading, updating and saving wellbore metadata from the cloud data store
    /// </summary>
    public interface IWellsManager
    {
        #region Delegates

        Action OnCorePhotosUpdated { get; set; }
        Action<Guid[]> OnWellDataLoaded { get; set; }

        #endregion
        
        #region Loading
        void LoadExplorationWellsFromStream(string source);
        void LoadDevelopmentWellsFromStream(string source);
        void LoadOtherWellsFromStream(string source);
        #endregion

        #region Wellbore Core Data
        /// <summary>
        /// Keyed by wellbore name; the cloud variants below take a Guid instead and answer through
        /// a callback.
        /// </summary>
        List<IWellboreCore> GetCoreForWell(string wellboreName);
        List<IWellboreCorePhoto> GetCorePhotosForWell(string wellboreName);
        void GetCorePhotosFromCloud(Guid id, Action<List<IWellboreCorePhoto>> onLoaded);
        void GetCoresFromCloud(Guid id, Action<List<IWellboreCore>> onLoaded);
        #endregion

        #region Casings and Holes
        void GetCasingsFromCloud(Guid id, Action<List<IWellboreCasingAndLot>> onLoaded);
        #endregion

        #region Wellbore Metadata
        List<IWellMetadata> GetWellboreMetadataForWell(string wellboreName);
        /// <summary>
        /// The only cloud fetch here with a separate failure callback; the others take just a
        /// success callback.
        /// </summary>
        void GetWellMetadataFromCloud(Guid id, Action<List<WellMetadata>> onLoaded, Action onFailed);
        string[] AvailableWellAttributes { get; }
        Dictionary<string, string> PrettierAttributes { get; }
        #endregion

        #region Operator History File
        List<string[]> GetWellHistory(string wellboreName);
        #endregion
    }

}
