using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The log files attached to one wellbore and the plot sources they offer: one per plot item
    /// type and input type of each log. A source is found back by its file data.
    /// </summary>
    public class LogInfoCollection
    {
        public List<ILogInfo> Logs { get; } = new List<ILogInfo>();

        public IEnumerable<PlotSource> PlotSources =>
            Logs.SelectMany(log => log.PlotTypes.SelectMany(itemType => log.InputTypes.Select(inputType =>
                new PlotSource(new FileData(log.Type, log.Name, log.Source), itemType, inputType))));

        public ILogInfo Find(PlotSource source) => Logs.FirstOrDefault(l =>
            l.Type == source.FileData.Type && l.Name == source.FileData.FileName && l.Source == source.FileData.Source);

        public bool CheckFailedLoading(PlotSource source) => Find(source)?.FailedLogLoading ?? true;

        /// <summary>
        /// The loading state of the source's log; a source with no log gets a state that is false.
        /// </summary>
        public BoolWatchable GetIsLoading(PlotSource source) => Find(source)?.IsLoading ?? new BoolWatchable(false);
    }
}
