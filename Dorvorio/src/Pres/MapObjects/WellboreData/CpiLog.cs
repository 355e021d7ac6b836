using Dorvorio.Core.Managers;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The CPI log of a wellbore, asked from the content service when made. LogContent is the empty
    /// CpiLogRaw.NoneExisting until a log named for this wellbore arrives; the wellbore's
    /// OnPropertiesUpdated is raised then.
    /// </summary>
    public class CpiLog
    {
        private readonly Wellbore _wellbore;

        public ICpiLog LogContent { get; private set; } = CpiLogRaw.NoneExisting;

        public CpiLog(Wellbore wellbore)
        {
            _wellbore = wellbore;
            var manager = DataManagerFactory.GetWellLogManager();
            manager.OnCpiLogLoaded += OnCpiLogLoaded;
            manager.GetCpiLogFromCloud(wellbore.ContentId);
        }

        private void OnCpiLogLoaded(ICpiLog log)
        {
            if (log.WellboreName != _wellbore.Name.Value)
                return;

            DataManagerFactory.GetWellLogManager().OnCpiLogLoaded -= OnCpiLogLoaded;
            LogContent = log;
            _wellbore.OnPropertiesUpdated?.Invoke();
        }
    }
}
