/*
 * Combines several LogInfo members into one log. Load subscribes to each member's ready and failed
 * callbacks and reads each member's Log to start its own lazy load. OnMemberDone then waits until
 * every member has settled before it either reports failure or runs the build function once. The
 * group's failure state is derived from the members, and since a member's failure is final, so is
 * the group's.
 */
using System;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// Several log files of a wellbore read as one log. Reading Log starts loading every member;
    /// once all are ready the combined log is built once from them. One failed member fails the
    /// group.
    /// </summary>
    public class LogInfoGroup : ILogInfo
    {
        public Guid WellId { get; }
        public LogType Type { get; }
        public string Name { get; }
        public string Source { get; }
        public LogInfo[] Members { get; }

        public BoolWatchable IsLoading { get; } = new BoolWatchable(false);
        public bool HasLogReady => _log != null;
        public bool FailedLogLoading => Members.Any(m => m.FailedLogLoading);
        public Action OnLogReady { get; set; }
        public Action OnLogLoadFailed { get; set; }

        public PlotItemType[] PlotTypes { get; }
        public PlotInputType[] InputTypes { get; }

        private readonly Func<AbstractLog> _build;
        private AbstractLog _log;

        public AbstractLog Log
        {
            get
            {
                if (_log == null && !IsLoading.Value && !FailedLogLoading)
                    Load();
                return _log;
            }
        }

        public LogInfoGroup(Guid wellId, LogType type, string name, string source, LogInfo[] members,
            Func<AbstractLog> build, PlotItemType[] plotTypes, PlotInputType[] inputTypes)
        {
            WellId = wellId;
            Type = type;
            Name = name;
            Source = source;
            Members = members;
            _build = build;
            PlotTypes = plotTypes;
            InputTypes = inputTypes;
        }

        private void Load()
        {
            IsLoading.Value = true;
            foreach (var member in Members)
            {
                member.OnLogReady += OnMemberDone;
                member.OnLogLoadFailed += OnMemberDone;
                _ = member.Log;
            }
            // Members that had already finished before subscribing raise no callback, so this one
            // direct check covers them; with no members at all the log is built at once.
            OnMemberDone();
        }

        private void OnMemberDone()
        {
            // Returns while any member is still pending: with three members, two ready and one
            // loading, nothing happens until the third reports. The IsLoading check makes
            // callbacks that arrive after completion return early.
            if (!IsLoading.Value || Members.Any(m => !m.HasLogReady && !m.FailedLogLoading))
                return;

            IsLoading.Value = false;
            if (FailedLogLoading)
            {
                OnLogLoadFailed?.Invoke();
                return;
            }

            _log = _build();
            OnLogReady?.Invoke();
        }
    }
}
