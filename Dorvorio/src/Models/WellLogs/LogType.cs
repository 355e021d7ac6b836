namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// The kind of log a data file holds, taken from its document tag or file name.
    /// </summary>
    public enum LogType
    {
        None,
        Cpi,
        Xrf,
        Xrd,
        QemScan,
        SpecCam,
        Toc,
        DrllingParameterLog,
        CompositeLog
    }
}
