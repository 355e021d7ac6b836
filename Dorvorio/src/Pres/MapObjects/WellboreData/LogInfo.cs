/*
 * Represents one log file of a wellbore and loads it lazily. The first read of Log, when nothing
 * is loaded, loading or failed, starts a download through the well log manager. Its callback
 * parses the text with the parser chosen by the log type, stores the result and reports through
 * OnLogReady or OnLogLoadFailed. IsLoading and FailedLogLoading gate the getter, so a download
 * never starts twice and a failure is never retried. The plot and input types are fixed at
 * construction from the file's type.
 */
using System;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// A log file attached to a wellbore. The file is downloaded and parsed the first time Log is
    /// read; until then, and while loading, Log is null. A failed download or parse sets
    /// FailedLogLoading and raises OnLogLoadFailed.
    /// </summary>
    public class LogInfo : ILogInfo
    {
        public Guid WellId { get; }
        public Guid ContentId { get; }
        public FileData FileData { get; }
        public string FileUrl { get; }
        /// <summary>
        /// Type, Name and Source read through to FileData, so the constructor needs a non-null
        /// FileData; it reads fileData.Type at once.
        /// </summary>
        public LogType Type => FileData.Type;
        public string Name => FileData.FileName;
        public string Source => FileData.Source;

        public BoolWatchable IsLoading { get; } = new BoolWatchable(false);
        public bool HasLogReady => _log != null;
        public bool FailedLogLoading { get; private set; }
        public Action OnLogReady { get; set; }
        public Action OnLogLoadFailed { get; set; }

        public PlotItemType[] PlotTypes { get; }
        public PlotInputType[] InputTypes { get; }

        private AbstractLog _log;

        public AbstractLog Log
        {
            get
            {
                // Once a load has failed, this getter keeps returning null, because nothing here
                // clears FailedLogLoading.
                if (_log == null && !IsLoading.Value && !FailedLogLoading)
                    Load();
                return _log;
            }
        }

        public LogInfo(Guid wellId, FileData fileData, Guid contentId, string fileUrl)
        {
            WellId = wellId;
            FileData = fileData;
            ContentId = contentId;
            FileUrl = fileUrl;
            PlotTypes = GetPlotTypes(fileData.Type);
            InputTypes = fileData.Type == LogType.Toc
                ? new[] { PlotInputType.SingleValue }
                : new[] { PlotInputType.Selection };
        }

        private void Load()
        {
            IsLoading.Value = true;
            DataManagerFactory.GetWellLogManager().GetFileDataSasTokenFix(FileUrl, ContentId, Name, (text, success) =>
            {
                try
                {
                    // Load only runs while _log is null, so if Parse throws, the field stays null
                    // and a parse error counts as a failure just like an unsuccessful download.
                    _log = success ? Parse(text) : null;
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed parsing log '{Name}': {e.Message}");
                }

                // Both flags are final before either callback runs, so a handler that reads Log
                // gets the stored log, or after a failure gets null without starting another load.
                FailedLogLoading = _log == null;
                IsLoading.Value = false;
                if (FailedLogLoading)
                    OnLogLoadFailed?.Invoke();
                else
                    OnLogReady?.Invoke();
            });
        }

        private AbstractLog Parse(string text)
        {
            switch (Type)
            {
                case LogType.Cpi:
                    return (AbstractLog) DataManagerFactory.GetWellLogManager().LoadCpiRawLogFromText(text);
                case LogType.Xrf:
                    return CuttingsXrfLog.Parse(Name, text);
                case LogType.QemScan:
                    // The raw parser is chosen by the part of the name before the first dot:
                    // 'W1_RAW_1.csv' gives 'W1_RAW_1' and the raw parser, while 'W1_RAW_1_B.csv'
                    // or 'A.B_RAW_1.csv' give the main parser.
                    return Name.Split('.')[0].EndsWith("_RAW_1")
                        ? CuttingsQemscanRawLog.Parse(Name, text)
                        : CuttingsQemscanLogMain.Parse(Name, text);
                case LogType.DrllingParameterLog:
                    return DrillingParameterLog.Parse(Name, text);
                case LogType.CompositeLog:
                    return CompositeLog.Parse(Name, text);
                default:
                    return GenericLog.Parse(Name, text);
            }
        }

        /// <summary>
        /// The plot item types each kind of log feeds.
        /// </summary>
        private static PlotItemType[] GetPlotTypes(LogType type)
        {
            switch (type)
            {
                case LogType.Xrf: return new[] { PlotItemType.MajorElement, PlotItemType.TraceElement, PlotItemType.RatioElement };
                case LogType.Xrd:
                case LogType.QemScan:
                case LogType.SpecCam: return new[] { PlotItemType.Mineral };
                case LogType.Toc: return new[] { PlotItemType.Organic };
                case LogType.CompositeLog: return new[] { PlotItemType.Gamma };
                // Types not listed here, including Cpi and DrllingParameterLog, feed no plot
                // items.
                default: return Array.Empty<PlotItemType>();
            }
        }
    }
}
