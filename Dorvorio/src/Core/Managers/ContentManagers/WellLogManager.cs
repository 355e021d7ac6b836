/*
 * Finds, downloads and parses the well-log files stored for a wellbore, and keeps the CPI and
 * cuttings XRF logs loaded in memory. Remote work goes through two channels: the wellbore's
 * attachment documents, which GetDocuments fetches, and the wellbore's content files, which
 * LoadContent fetches with one request per id that serves every log kind asked for. Each download
 * ends in a callback or in one of the On… delegates, so results arrive asynchronously and in no
 * set order. Logs parsed from text or loaded from a local folder are added to the in-memory lists
 * that GetCpiLogs, GetCuttingsXrfLogs and the per-wellbore lookups read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.DataManagerStudio;
using Dorvorio.IO;
using Dorvorio.IO.LAS;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.Media;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Core.Util;
using Dorvorio.Models;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json;
using UnityEngine;
using LogType = Dorvorio.Models.WellLogs.LogType;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class WellLogManager : IWellLogManager
    {
        private ILasCollectionIo _lasCollectionIo;
        private readonly ILogIo _logIoDev;
        private readonly ILogIo _logIoCsv;
        private readonly List<ICpiLog> _rawCpiLogs;
        private readonly List<ICuttingsXrfLog> _rawXrfLogs;
        private readonly List<ICuttingsMineralLog> _rawXrdLogs;
        private readonly List<ICuttingsMineralLog> _rawQemScanLogs;
        private readonly List<DrillingParameterLog> _rawDrillingParameterLogs;
        /// <summary>
        /// One ContentLoading per content id with a request in flight; LoadContent removes the
        /// entry when the response arrives, so a later call starts a fresh request with all flags
        /// cleared.
        /// </summary>
        private readonly Dictionary<Guid, ContentLoading> _activeLoaders = new Dictionary<Guid, ContentLoading>();
        /// <summary>
        /// Wellbore ids whose document listing is in progress in GetAvailableLogs.
        /// </summary>
        private readonly List<Guid> _loadingWells = new();

        /// <summary>
        /// Raised once for each CPI file parsed, whether it came from the attachments or from the
        /// content files. This is a settable delegate, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public Action<ICpiLog> OnCpiLogLoaded { get; set; }
        public event Action OnAllCpiDataLoaded;
        public Action<CuttingsXrfLog> OnXrfLogLoaded { get; set; }
        public Action<ICuttingsMineralLog> OnMineralLogLoaded { get; set; }
        public Action<RawFileData> OnQemScanLogLoaded { get; set; }
        public Action<Guid, CuttingsImageStrip> OnGotCuttingsImageStrip { get; set; }
        

        public WellLogManager()
        {
            _rawCpiLogs = new List<ICpiLog>();
            _rawXrfLogs = new List<ICuttingsXrfLog>();
            _rawXrdLogs = new List<ICuttingsMineralLog>();
            _rawQemScanLogs = new List<ICuttingsMineralLog>();
            _logIoDev = new LogIoDev();
            _logIoCsv = new LogIoCsv();
        }
      
        /// <summary>
        /// Lists the wellbore's attachments as DocumentReferenceFull objects. The Select is
        /// deferred, so the wrapping happens when the callback enumerates the result. A failed or
        /// missing response is logged and only onFailed is called.
        /// </summary>
        private void GetDocuments(Guid wellId, Action<IEnumerable<DocumentReferenceFull>> onGotDocuments, Action onFailed)
        {
            MapObject.LoadAttachments(wellId, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<GetDocumentReferenceModel>(res.DataAsText);
                    var allDocuments = result.result.Select(x=> new DocumentReferenceFull(x));
                    onGotDocuments?.Invoke(allDocuments);
                }
                else
                {
                    Debug.LogError($"GetDocuments failed: {res.FormatMessage()}");
                    onFailed?.Invoke();
                }
            });
        }

        public void GetAvailableLogs(Guid wellId, List<ILogInfo> logCollection, Action onLoaded, Action onFailed)
        {
            // A second request for a well that is still loading returns without calling onLoaded
            // or onFailed. The id is removed when the documents arrive or when GetDocuments fails.
            if (_loadingWells.Contains(wellId)) return;
            _loadingWells.Add(wellId);

            // Matches on the exact name. This lets a repeated call add only the documents the
            // collection does not already hold.
            bool HasForName(string fileName) => logCollection.FirstOrDefault(l => l.Name == fileName) != null;

            void CollectDocuments(IEnumerable<DocumentReferenceFull> files)
            {
                // ToArray takes a snapshot of the filtered documents before the loop adds to
                // logCollection. A document is kept only if its name is new and has an approved
                // data extension.
                foreach (var dataFile in files.Where(x => !HasForName(x.Name) && Dorvorio.Core.Util.FileExtensionUtils.HasApprovedDataExtension(x.Name)).ToArray())
                {
                    var logInfo = CreateLogInfo(wellId, dataFile);
                    // Documents whose tag and name match no log type are dropped.
                    if (logInfo.Type != LogType.None) logCollection.Add(logInfo);
                }

                // Compares the part of the name before the first dot. For example,
                // "CUTTINGS_QEMSCAN_1.CSV" gives "CUTTINGS_QEMSCAN_1", which is a main file, and
                // "CUTTINGS_QEMSCAN_RAW_1.CSV" gives "CUTTINGS_QEMSCAN_RAW_1", which is the raw
                // file. Only the first match of each kind is used.
                var qemscanMain = logCollection.FirstOrDefault(l => l.Type == LogType.QemScan && !l.Name.Split('.').First().EndsWith("_RAW_1") && l.Name.Split('.').First().EndsWith("_1")) as LogInfo;
                var qemscanRaw = logCollection.FirstOrDefault(l => l.Type == LogType.QemScan && l.Name.Split('.').First().EndsWith("_RAW_1")) as LogInfo;
                // The fixed group name prevents the combined entry from being added twice across
                // repeated calls. Its log set is built lazily from the two member logs.
                if (qemscanMain != null && qemscanRaw != null && !HasForName("QEMSCAN combined"))
                {
                    PlotItemType[] plotItemTypes = { PlotItemType.Mineral };
                    PlotInputType[] plotInputTypes = { PlotInputType.Selection };
                    logCollection.Add(new LogInfoGroup(wellId, LogType.QemScan, "QEMSCAN combined", qemscanMain.Source, new[] { qemscanMain, qemscanRaw }, () => new CuttingsQemscanLogSet(qemscanMain.Log as CuttingsQemscanLogMain, qemscanRaw.Log as CuttingsQemscanRawLog), plotItemTypes, plotInputTypes));
                }
                // The id is cleared before onLoaded runs, so a handler that calls GetAvailableLogs
                // again is not blocked by the guard.
                _loadingWells.Remove(wellId);
                onLoaded?.Invoke();
            }
            GetDocuments(wellId, CollectDocuments, () =>
            {
                _loadingWells.Remove(wellId);
                onFailed?.Invoke();
            });
        }

        /// <summary>
        /// Downloads through the manager from DataManagerFactory rather than through this instance.
        /// Only drilling-parameter and composite types are parsed, and the parsed value only goes
        /// to the error log.
        /// </summary>
        private void CheckLogs(LogInfo logInfo)
        {
            var response = "";
            var wellLog = DataManagerFactory.GetWellLogManager();
            wellLog.GetFileDataFromUrl(logInfo.FileUrl, (string data, bool success) => {
                response = data;
                AbstractLog logData;
               switch (logInfo.Type)
               {
                   case LogType.DrllingParameterLog:
                       logData = DrillingParameterLog.Parse(logInfo.Name, response);
                       Debug.LogError(logData.DepthUnitSystem);
                    break;
                   case LogType.CompositeLog:
                       logData = CompositeLog.Parse(logInfo.Name, response);
                       Debug.LogError(logData.FileName);
                    break;
               }
            });
        }

        /// <summary>
        /// Builds a LogInfo whose type comes from the document tag first and from the file name
        /// second. A result of LogType.None means the caller will not list the document.
        /// </summary>
        private LogInfo CreateLogInfo(Guid wellId, DocumentReferenceFull docRef)
        {
            LogFileExtension GetExtensionEnum()
            {
                return docRef.Extension.ToLower() switch
                {
                    ".las" => LogFileExtension.Las,
                    ".csv" => LogFileExtension.Csv,
                    ".dev" => LogFileExtension.Dev,
                    _ => LogFileExtension.None
                };
            }

            LogType GetLogTypeFromTag()
            {
                // The tag is lower-cased with an instance call, so a document with a null Tag
                // would throw a NullReferenceException here.
                var tag = docRef.Tag.ToLower();
                var extension = GetExtensionEnum();

                // The tag checks run in this order and the first match wins. For example, a tag of
                // "cpi_xrf" gives Cpi, and "toc_speccam" gives SpecCam, because "speccam" is
                // tested before "toc".
                if (tag.Contains("cpi"))
                    return LogType.Cpi;
                if (tag.Contains("xrf"))
                    return LogType.Xrf;
                if (tag.Contains("xrd"))
                    return LogType.Xrd;
                if (tag.Contains("qemscan"))
                    return LogType.QemScan;
                if (tag.Contains("speccam"))
                    return LogType.SpecCam;
                if (tag.Contains("toc"))
                    return LogType.Toc;
                if (tag.Contains("drillingparameterlog"))
                    return LogType.DrllingParameterLog;
                if (tag.Contains("compositelog"))
                    return LogType.CompositeLog;

                // The file-name fallback is used only when no tag matched. Its checks are also
                // case-insensitive and order-dependent.
                var fileName = docRef.Name.ToLower();
                if (fileName.Contains("minpred_"))
                {
                    return LogType.QemScan;
                }
                // The extension only matters here: a name containing "qemscan" counts only for
                // .csv files, and the missing tag is logged.
                if (fileName.Contains("qemscan") && extension == LogFileExtension.Csv)
                {
                    Debug.LogError($"Qemscan-log '{docRef.Name}' is missing tag");
                    return LogType.QemScan;
                }

                if (fileName.Contains("toc"))
                    return LogType.Toc;

                if (fileName.Contains("speccam"))
                    return LogType.SpecCam;
                
                return LogType.None;
            }

            return new LogInfo(wellId, new FileData(GetLogTypeFromTag(), docRef.Name, docRef.Source), docRef.ContentId, docRef.Url);
        }

        /// <summary>
        /// Scans the wellbore's attachments for CPI file names, downloads each match and raises
        /// OnCpiLogLoaded once per successful parse. Listing failures are ignored, and parse
        /// failures are only written to the log.
        /// </summary>
        public void GetCpiLogTemp(Guid wellId)
        {
            GetDocuments(wellId, 
                files =>
                {
                    foreach (var documentReference in files)
                    {
                        if (CpiFileNameMatchesCriteria(documentReference.Name))
                        {
                            GetFileDataFromUrl(documentReference.Url, (data, success) =>
                            {
                                try
                                {
                                    // Parsing runs inside the try, so text that does not parse
                                    // ends up in the catch below instead of escaping the web
                                    // callback.
                                    var log = LoadCpiRawLogFromText(data);
                                    OnCpiLogLoaded?.Invoke(log);
                                }
                                catch (Exception e)
                                {
                                    Debug.Log(e.Message);
                                }
                            });
                        }
                    }
                }, 
                () =>
                {
                    
                });
        }

        /// <summary>
        /// The request state for one content id. The kind flags are read only when the content
        /// response arrives, so they say which file kinds to pick out of that response.
        /// </summary>
        internal class ContentLoading
        {
            public readonly Guid Id;
            public bool IsPending = false;
            public bool Cpi = false;
            public bool Xrf = false;
            public bool Xrd = false;
            public bool QemScan = false;
            public bool CuttingsPhoto = false;
            public bool DrillingParameter = false;
            
            public ContentLoading(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// Returns the loader for id and starts a content request if none is pending. Callers set
        /// the kind flags on the returned loader after this call returns. That works because the
        /// flags are read inside the response callback. A second call while a request is pending
        /// returns the same loader, so flags from both callers are served by the one response.
        /// </summary>
        private ContentLoading LoadContent(Guid id)
        {
            if (!_activeLoaders.TryGetValue(id, out var loader))
            {
                loader = new ContentLoading(id);
                _activeLoaders.Add(id, loader);
            }

            if (loader.IsPending)
            {
                return loader;
            }

            loader.IsPending = true;
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    if (result.success)
                    {
                        // Each file is checked against every flagged kind, so a single file can
                        // trigger more than one download. The file local is declared inside the
                        // loop, so each download callback sees its own entry.
                        for (var i = 0; i < result.result.files.Length; i++)
                        {
                            File file = result.result.files[i];
                            var fileName = file.fileName;

                            if(loader.Cpi && CpiFileNameMatchesCriteria(fileName))
                            {
                                GetFileDataFromUrl(file.url, (data, success) =>
                                {
                                    try
                                    {
                                        var log = LoadCpiRawLogFromText(data);
                                        OnCpiLogLoaded?.Invoke(log);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.Log(e.Message);
                                    }
                                });
                            }

                            // XRF and XRD files are matched by exact, case-sensitive name. CPI
                            // files use the looser rule in CpiFileNameMatchesCriteria.
                            if (loader.Xrf && fileName.Equals(DataManagerStudioConstants.CuttingsXrfRawUploadName))
                            {
                                GetFileDataFromUrl(file.url, (data, success) =>
                                {
                                    var log = LoadCuttingsXrfRawFromText(file.fileName, data);
                                    OnXrfLogLoaded?.Invoke(log as CuttingsXrfLog);
                                });
                            }

                            if (loader.Xrd && fileName.Equals("CUTTINGS_XRD_1.LAS"))
                            {
                               GetFileDataFromUrl(file.url, (data, success) =>
                                {
                                    var log = LoadCuttingsXrdRawFromText(file.fileName, data);
                                    OnMineralLogLoaded?.Invoke(log);
                                });
                            }


                            if (loader.QemScan && fileName.Equals("CUTTINGS_QEMSCAN_1.CSV"))
                            {
                            
                                GetFileDataFromUrl(file.url, (data, success) =>
                                {
                                    // QEMSCAN text is passed on unparsed, together with the
                                    // content id and the file name.
                                    OnQemScanLogLoaded?.Invoke(new RawFileData(id, file.fileName, data));
                                });
                            }

                            // Cuttings photos are not downloaded; only their URL is passed on. A
                            // name containing "_u_" marks a UV-light strip, and any other match is
                            // white light.
                            if (loader.CuttingsPhoto && fileName.Contains("_cuttings_merge_"))
                            {
                                var imageType = CuttingsImageType.WhiteLight;
                                if (fileName.Contains("_u_")) imageType = CuttingsImageType.UvLight;

                                var imageStrip = new CuttingsImageStrip(file.fileName, file.url, imageType);
                                OnGotCuttingsImageStrip?.Invoke(id, imageStrip);
                            }
                        }
                    }
                }
                
                // The loader is removed whether the request succeeded or not, and before the
                // queued file downloads finish.
                _activeLoaders.Remove(id);
            });
            return loader;
        }

        /// <summary>
        /// The CPI log is looked for among the wellbore's attachments and among its files, where
        /// Data Manager Studio uploads it.
        /// </summary>
        public void GetCpiLogFromCloud(Guid id)
        {
            // Both lookups run. A CPI file can therefore be reported from the attachments, from
            // the content files, or from both.
            GetCpiLogTemp(id);
            LoadContent(id).Cpi = true;
        }
        
        /// <summary>
        /// Reports each image attachment whose name contains "_cuttings_merge_", one onSuccess call
        /// per strip. A failed request is logged, and onSuccess is not called.
        /// </summary>
        public void GetCuttingsImageStripFromCloud(Guid id, Action<CuttingsImageStrip> onSuccess)
        {
            MapObject.LoadAttachments(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<GetDocumentReferenceModel>(res.DataAsText);
                    var allDocuments = result.result.Select(x=> new DocumentReferenceFull(x));
                    foreach (var documentReference in allDocuments)
                    {
                        if(documentReference.Extension.IsImage() && documentReference.Name.Contains("_cuttings_merge_"))
                        {
                            // Determine image type from filename
                            var imageType = CuttingsImageType.WhiteLight;
                            if (documentReference.Name.Contains("_u_")) imageType = CuttingsImageType.UvLight;
            
                            var imageStrip = new CuttingsImageStrip(documentReference.Name, documentReference.Url, imageType);
                            onSuccess?.Invoke(imageStrip);
                        }
                    }
                }
                else
                {
                    Debug.LogError($"{res.FormatMessage()}");
                }
            });
        }
        
        /// <summary>
        /// A name matches if it equals the Data Manager Studio CPI upload name exactly, with case
        /// counting. It also matches if it ends in .las or .dev and contains "cpi", ignoring case.
        /// For example, "Well_CPI.LAS" matches and "cpi_notes.csv" does not.
        /// </summary>
        public static bool CpiFileNameMatchesCriteria(string fileName)
        {
            if(fileName.Equals(DataManagerStudioConstants.CpiUploadName))
                return true;

            if (fileName.ToLower().EndsWith(".las") || fileName.ToLower().EndsWith(".dev"))
            {
                if (fileName.ToLower().Contains("cpi"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives onLoaded the response text and true on success. On any failure it logs the error
        /// and gives null and false, so handlers must check the flag before using the text.
        /// </summary>
        public void GetFileDataFromUrl(string url, Action<string, bool> onLoaded)
        {
            SessionManager.Instance.WebClient.GetContentFromUrl(url, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    onLoaded?.Invoke(res.DataAsText, true);
                }
                else
                {
                    Debug.LogError($"{res.FormatMessage()}");
                    onLoaded?.Invoke(null, false);
                }
            });
        }
        
        /// <summary>
        /// First asks for a download URL for the file, then fetches the content through
        /// GetFileDataFromUrl. If the URL request fails, only an error is logged and onLoaded is
        /// not called.
        /// </summary>
        public void GetFileData(Guid fileId, string fileName, Action<string, bool> onLoaded)
        {
            SessionManager.Instance.WebClient.GetDownloadUrl(fileId, fileName, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<GetResult>(res.DataAsText);
                    GetFileDataFromUrl(result.result.ToString(), onLoaded);
                }
                else
                {
                    UnityEngine.Debug.LogError($"{res.FormatMessage()}");
                }
            });
        }
        
        /// <summary>
        /// Probes oldUrl by downloading it. If that succeeds, oldUrl is returned unchanged;
        /// otherwise a new download URL is requested for fileId and fileName. onFailed runs only
        /// when that second request also fails.
        /// </summary>
        public void GetCorrectedFileUrlSasTokenFix(string oldUrl, Guid fileId, string fileName, Action<string> onGotUrl, Action onFailed = null)
        {
            SessionManager.Instance.WebClient.GetContentFromUrl(oldUrl, (req, res) =>
            {
                //Check if old url works - if not we retrieve a valid url
                if (res != null && res.IsSuccess)
                {
                    onGotUrl?.Invoke(oldUrl);
                }
                else
                {
                    SessionManager.Instance.WebClient.GetDownloadUrl(fileId, fileName, (r, s) =>
                    {
                        if (s != null && s.IsSuccess)
                        {
                            var result = JsonConvert.DeserializeObject<GetResult>(s.DataAsText);
                            onGotUrl?.Invoke(result.result.ToString());
                        }
                        else
                        {
                            UnityEngine.Debug.LogError($"{s.FormatMessage()}");
                            onFailed?.Invoke();
                        }
                    });
                }
            });
        }
        
        /// <summary>
        /// Works like GetCorrectedFileUrlSasTokenFix but returns content. The probe's text is used
        /// directly on success, and otherwise the text comes from a fresh download URL. Every path
        /// ends in exactly one onGotData call.
        /// </summary>
        public void GetFileDataSasTokenFix(string oldUrl, Guid fileId, string fileName, Action<string, bool> onGotData)
        {
            SessionManager.Instance.WebClient.GetContentFromUrl(oldUrl, (req, res) =>
            {
                //Check if old url works - if not we retrieve a valid url
                if (res != null && res.IsSuccess)
                {
                    onGotData?.Invoke(res.DataAsText, true);
                }
                else
                {
                    SessionManager.Instance.WebClient.GetDownloadUrl(fileId, fileName, (r, s) =>
                    {
                        if (s != null && s.IsSuccess)
                        {
                            var result = JsonConvert.DeserializeObject<GetResult>(s.DataAsText);
                            GetFileDataFromUrl(result.result.ToString(), onGotData);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError($"{s.FormatMessage()}");
                            onGotData?.Invoke(null, false);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Always reads the text with the DEV reader. Errors from that reader are not caught here,
        /// which is why the callers wrap this call. The log is created with an empty source name
        /// and is added to the list that GetCpiLogs returns.
        /// </summary>
        public ICpiLog LoadCpiRawLogFromText(string text)
        {
            ICpiLog log = CpiLogRaw.NoneExisting;
            var logLasDev = _logIoDev.LoadFromStream(text);
            var wellboreName = logLasDev.WellboreName;
            log = new CpiLogRaw("", wellboreName, logLasDev.NullValues, logLasDev.Units, logLasDev.Values, logLasDev.DepthUnitSystem);
            _rawCpiLogs.Add(log);
            return log;
        }

        /// <summary>
        /// Loads every DEV log in sourceFolder synchronously, adds each one as a raw CPI log, and
        /// raises OnAllCpiDataLoaded once at the end. The source name is the folder's last path
        /// segment; for example, "data/wells" gives "wells", and a path ending in a separator gives
        /// "".
        /// </summary>
        public void LoadAllCpiLogs(string sourceFolder)
        {
            _lasCollectionIo = DataManagerIoFactory.GetLasCollectionIo(DataFormat.DEV);
            var wellLogs = _lasCollectionIo.Load(sourceFolder);
            
            foreach(var wellLog in wellLogs)
            {
                var wellboreName = wellLog.WellboreName;
                var cpiLogRawtemp = new CpiLogRaw(System.IO.Path.GetFileName(sourceFolder), wellboreName, wellLog.NullValues, wellLog.Units, wellLog.Values, wellLog.DepthUnitSystem);
                _rawCpiLogs.Add(cpiLogRawtemp);
            }

            OnAllCpiDataLoaded?.Invoke();
        }
        
        
        /// <summary>
        /// The flags are set right after LoadContent returns. A single content request then looks
        /// for XRF, XRD and QEMSCAN files together, along with any kinds already flagged on a
        /// pending request.
        /// </summary>
        public void GetCuttingsLogFromCloud(Guid id)
        {
            var loader = LoadContent(id);
            loader.Xrf = true;
            loader.Xrd = true;
            loader.QemScan = true;
        }

        public void GetCuttingsImagesFromCloud(Guid id)
        {
        }

        /// <summary>
        /// Parses and returns the XRF log without adding it to the list that WellHasCuttingsData
        /// and GetCuttingsLogForWell search.
        /// </summary>
        public ICuttingsXrfLog LoadCuttingsXrfRawFromText(string fileName, string text)
        {
            return CuttingsXrfLog.Parse(fileName, text);
        }

        public ICuttingsMineralLog LoadCuttingsXrdRawFromText(string fileName, string text)
        {
            return null;
        }
        /// <summary>
        /// Reads the folder with the DEV-format collection reader and stores each file as an XRF
        /// log under its own file name. No event is raised when loading finishes.
        /// </summary>
        public void LoadAllCuttingsLogs(string sourceFolder)
        {
            _lasCollectionIo = DataManagerIoFactory.GetLasCollectionIo(DataFormat.DEV);
            var wellLogs = _lasCollectionIo.Load(sourceFolder);
            
            foreach(var wellLog in wellLogs)
            {
                var wellboreName = wellLog.WellboreName;
                var cuttingsXrfLog = new CuttingsXrfLog(wellLog.FileName, wellboreName, wellLog.NullValues, wellLog.Units, wellLog.Values, null, wellLog.DepthUnitSystem);
                _rawXrfLogs.Add(cuttingsXrfLog);
            }
        }

        /// <summary>
        /// Searches only the XRF logs stored by LoadAllCuttingsLogs, comparing wellbore names
        /// exactly, with case counting.
        /// </summary>
        public bool WellHasCuttingsData(string wellboreName)
        {
            return _rawXrfLogs.Any(x=> x.WellboreName.Equals(wellboreName));
        }

        /// <summary>
        /// Returns the first stored XRF log for the wellbore, or null if there is none.
        /// </summary>
        public ICuttingsXrfLog GetCuttingsLogForWell(string wellboreName)
        {
            return _rawXrfLogs.FirstOrDefault(x => x.WellboreName.Equals(wellboreName));
        }

        /// <summary>
        /// Returns the internal list itself, so the caller sees logs added later, and changes the
        /// caller makes affect this manager.
        /// </summary>
        public IList<ICpiLog> GetCpiLogs()
        {
            return _rawCpiLogs;
        }

        public IList<ICuttingsXrfLog> GetCuttingsXrfLogs()
        {
            return _rawXrfLogs;
        }
    }
}
