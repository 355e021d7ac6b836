using System;
using System.Collections.Generic;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects.WellboreData;

namespace Dorvorio.Core.NPD.Wells
{
    /// <summary>
    /// Service for managing well log retrieval and processing
    /// </summary>
    public interface IWellLogManager
    {
        #region Delegates
        /// <summary>
        /// Raised once a CPI log requested by GetCpiLogFromCloud has loaded.
        /// </summary>
        Action<ICpiLog> OnCpiLogLoaded { get; set; }
        Action<CuttingsXrfLog> OnXrfLogLoaded { get; set; }
        Action<ICuttingsMineralLog> OnMineralLogLoaded { get; set; }
        /// <summary>
        /// QEMSCAN logs arrive as raw file data, not as a parsed log.
        /// </summary>
        Action<RawFileData> OnQemScanLogLoaded { get; set; }
        /// <summary>
        /// The Guid identifies which request the image strip belongs to, since several may be in
        /// flight.
        /// </summary>
        Action<Guid, CuttingsImageStrip> OnGotCuttingsImageStrip { get; set; }
        #endregion

        #region API Functions
        /// <summary>
        /// Fills the caller's logCollection; onLoaded or onFailed signals when it is ready.
        /// </summary>
        void GetAvailableLogs(Guid wellId, List<ILogInfo> logCollection, Action onLoaded, Action onFailed);
        void GetCpiLogFromCloud(Guid id);
        void GetCuttingsLogFromCloud(Guid id);
        void GetCuttingsImagesFromCloud(Guid id);
        void GetCuttingsImageStripFromCloud(Guid id, Action<CuttingsImageStrip> onSuccess);
        /// <summary>
        /// The string passed to onLoaded is the file content and the bool tells whether the
        /// download succeeded.
        /// </summary>
        void GetFileDataFromUrl(string url, Action<string, bool> onLoaded);
        void GetFileData(Guid id, string fileName, Action<string, bool> onLoaded);
        //Resulting funcs expect a callback containing the (hopefully) newly generated url
        void GetCorrectedFileUrlSasTokenFix(string oldUrl, Guid fileId, string fileName, Action<string> onGotUrl, Action onFailed = null);
        //Wraps the above to request that the file is downloaded
        void GetFileDataSasTokenFix(string oldUrl, Guid fileId, string fileName, Action<string, bool> onGotData);

        #endregion

        #region CPI Log

        /// <summary>
        /// Parses a single CPI log from raw text.
        /// </summary>
        ICpiLog LoadCpiRawLogFromText(string text);
        /// <summary>
        /// Loads every CPI log file found in sourceFolder.
        /// </summary>
        void LoadAllCpiLogs(string sourceFolder);
        IList<ICpiLog> GetCpiLogs(); 

        #endregion

        #region Cuttings Log
        /// <summary>
        /// Loads every cuttings log file found in sourceFolder.
        /// </summary>
        void LoadAllCuttingsLogs(string sourceFolder);
        
        #region Retrieval
        
        /// <summary>
        /// Check if a wellbore has a cuttings dataset
        /// </summary>
        /// <param name="wellboreName">Search term</param>
        /// <returns>True if the dataset exists</returns>
        bool WellHasCuttingsData(string wellboreName);
        
        /// <summary>
        /// A Wellbore should ideally only have one dataset, but that is not always the case
        /// Therefore this function uses the first one in the returned list.
        /// If the logs you want isn't the first one in the list, then use
        /// a loop to retrieve one by one
        /// </summary>
        /// <param name="wellboreName">Wellbore name to search for</param>
        /// <returns>A collection of logs, or null if there are none.</returns>
        ICuttingsXrfLog GetCuttingsLogForWell(string wellboreName);
        /// <summary>
        /// The fileName is passed along with the text when parsing a cuttings XRF log.
        /// </summary>
        ICuttingsXrfLog LoadCuttingsXrfRawFromText(string fileName, string text);
        /// <summary>
        /// Parses XRD data into a mineral log.
        /// </summary>
        ICuttingsMineralLog LoadCuttingsXrdRawFromText(string fileName, string text);
        
        IList<ICuttingsXrfLog> GetCuttingsXrfLogs();
        
        #endregion
        #endregion
    }
}
