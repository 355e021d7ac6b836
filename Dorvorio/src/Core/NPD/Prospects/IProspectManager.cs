using System;
using System.Collections.Generic;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Core.Managers.ContentManagers;

namespace Dorvorio.Core.NPD.Prospects
{
    /// <summary>
    /// Service for creating and loading prospects for Field Development tool
    /// </summary>
    public interface IProspectManager
    {
        #region Delegates
        /// <summary>
        /// Invoked with the ids of the prospects just added, so listeners can refresh several at
        /// once.
        /// </summary>
        Action<Guid[]> OnProspectAdded { get; set; }
        /// <summary>
        /// Receives the table data requested through GetTableDataForProspects, keyed by column name
        /// as a string.
        /// </summary>
        Action<Dictionary<string, object>> OnGotTableData { get; set; }
        #endregion
        
        #region Loading

        /// <summary>
        /// Used for building from locally stored JSON
        /// </summary>
        void LoadProspectFromText(string jsonText);

        #endregion

        #region Export

        /// <summary>
        /// Exports a single prospects to a json file
        /// </summary>
        /// <param name="destination">Folder to write the file to (WEB platform will suggest a destination)</param>
        void ExportProspect(string destination, Guid id);

        /// <summary>
        /// Exports a selection of prospects
        /// </summary>
        /// <param name="destination">Folder to write the file to (WEB platform will suggest a destination)</param>
        void ExportProspects(string destination, List<Guid> ids, bool singleFile);

        /// <summary>
        /// Exports all loaded prospects
        /// </summary>
        /// <param name="destination">Folder to write the file to (WEB platform will suggest a destination)</param>
        void ExportAllProspects(string destination, bool singleFile);

        #endregion

        #region Editing, Saving and Deleting

        /// <summary>
        /// The callback reports when the cloud save finishes; the prospect may not be stored yet
        /// when this returns.
        /// </summary>
        void AddProspect(INpdProspect newProspect, ProspectManager.OnSaveToCloudFinishedDelegate callback);
        /// <summary>
        /// Replaces the prospect stored under idToReplace with newProspect, then saves to the cloud
        /// and reports through the callback.
        /// </summary>
        void UpdateProspect(Guid idToReplace, INpdProspect newProspect, ProspectManager.OnSaveToCloudFinishedDelegate callback);

        #endregion

        #region NPD Prospect Retrieval

        /// <summary>
        /// Keys of the prospects currently loaded, returned as an array.
        /// </summary>
        string[] GetProspectKeys { get; }
        /// <summary>
        /// The bool passed to onLoaded tells whether the cloud load succeeded.
        /// </summary>
        void GetNpdProspectRawFromCloud(Guid id, Action<INpdProspect, bool> onLoaded);
        /// <summary>
        /// Results arrive through OnGotTableData rather than a return value.
        /// </summary>
        void GetTableDataForProspects(List<Guid> ids);
        Feature GetDrawingData(INpdProspect prospect);
        /// <summary>
        /// Builds one GeoJSON feature per prospect for drawing on the map.
        /// </summary>
        List<Feature> GetDrawingData(List<INpdProspect> prospects);
        INpdProspect GetNpdProspectById(Guid id);
        IList<INpdProspect> GetAllNpdProspects();
        void DeleteProspects(IEnumerable<Guid> ids);
        void DeleteProspect(Guid id);

        #endregion
    }
}
