/*
 * Describes one well log and its loading lifecycle: identity fields, the log itself, a watchable
 * loading flag, ready and failed flags with settable callbacks, and supported plot and input
 * types.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    public interface ILogInfo
    {
        Guid WellId { get; }
        LogType Type { get; }
        string Name { get; }
        string Source { get; }

        AbstractLog Log { get; }
        BoolWatchable IsLoading { get; }
        bool HasLogReady { get; }
        Action OnLogReady { get; set; }
        bool FailedLogLoading { get; }
        Action OnLogLoadFailed { get; set; }

        PlotItemType[] PlotTypes { get; }
        PlotInputType[] InputTypes { get; }
    }
}
