using System.Collections.Generic;
using Dorvorio.Core.Util;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Curves of one wellbore read from a log file, keyed by curve name. Depths are in metres once
    /// read.
    /// </summary>
    public interface ILog
    {
        string FileName { get; set; }
        string WellboreName { get; }
        double[] NullValues { get; }
        Dictionary<string, string> Units { get; }
        Dictionary<string, double[]> Values { get; }
        UnitSystem DepthUnitSystem { get; }
    }
}
