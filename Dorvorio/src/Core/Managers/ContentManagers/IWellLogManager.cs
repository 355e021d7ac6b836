/*
 * Declares loading of well logs (CPI, cuttings XRF and mineral data, QemScan file data and
 * cuttings image strips), either from the cloud by Guid or from local text and folders. The CPI
 * and cuttings cloud getters return void and take no callback. The OnCpiLogLoaded, OnXrfLogLoaded,
 * OnMineralLogLoaded and OnQemScanLogLoaded properties are the members typed for those results,
 * and assigning a handler with = replaces earlier ones. File reads take callbacks that carry a
 * bool flag beside the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects.WellboreData;
using Newtonsoft.Json; 
using UnityEngine;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;

/*
Interface for getting log data for wellbores. See implementers for links to
exact systems of origin.
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IWellLogManager
    {
        Action<ICpiLog> OnCpiLogLoaded { get; set; }
        Action<CuttingsXrfLog> OnXrfLogLoaded { get; set; }
        Action<ICuttingsMineralLog> OnMineralLogLoaded { get; set; }
        Action<RawFileData> OnQemScanLogLoaded { get; set; }
        Action<Guid, CuttingsImageStrip> OnGotCuttingsImageStrip { get; set; }
        
        void GetAvailableLogs(Guid wellId, List<ILogInfo> logCollection, Action onLoaded, Action onFailed);
        void GetCpiLogFromCloud(Guid id);
        void GetCuttingsLogFromCloud(Guid id);
        void GetCuttingsImagesFromCloud(Guid id);
        void GetCuttingsImageStripFromCloud(Guid id, Action<CuttingsImageStrip> onSuccess);
        void GetFileDataFromUrl(string url, Action<string, bool> onLoaded);
        void GetFileData(Guid id, string fileName, Action<string,bool> onLoaded);
        /// <summary>
        /// onFailed defaults to null, so callers may leave out a failure path. The data variant
        /// below has no failure callback and passes a bool instead.
        /// </summary>
        void GetCorrectedFileUrlSasTokenFix(string oldUrl, Guid fileId, string fileName, Action<string> onGotUrl,
            Action onFailed = null);
        void GetFileDataSasTokenFix(string oldUrl, Guid fileId, string fileName, Action<string, bool> onGotData);
        ICpiLog LoadCpiRawLogFromText(string text);
        void LoadAllCpiLogs(string sourceFolder);
        IList<ICpiLog> GetCpiLogs();
        void LoadAllCuttingsLogs(string sourceFolder);
        bool WellHasCuttingsData(string wellboreName);
        ICuttingsXrfLog GetCuttingsLogForWell(string wellboreName);
        ICuttingsXrfLog LoadCuttingsXrfRawFromText(string fileName, string text);
        ICuttingsMineralLog LoadCuttingsXrdRawFromText(string fileName, string text);
        IList<ICuttingsXrfLog> GetCuttingsXrfLogs();
    }
}
