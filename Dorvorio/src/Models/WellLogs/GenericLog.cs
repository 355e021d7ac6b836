/*
 * Loads a well log from raw file text, choosing a reader by the file name's extension. It also
 * offers plain constructors for logs built directly from curve dictionaries. Parse checks the
 * text, dispatches to the shared CSV or LAS/DEV reader, stamps the file name on the result and
 * returns it as an AbstractLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.IO.LAS;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Models.WellLogs
{
    public class GenericLog : AbstractLog
    {
        private static LogIoDev _logIoDev;
        /// <summary>
        /// Created on first use and then shared by every parse, as is LogIoCsv below.
        /// </summary>
        protected static LogIoDev LogIoDev => _logIoDev ?? (_logIoDev = new LogIoDev());

        private static LogIoCsv _logIoCsv;
        protected static LogIoCsv LogIoCsv => _logIoCsv ?? (_logIoCsv = new LogIoCsv());
        public override LogType Type { get; }

        public override UnitType Unit(PlotSource source, IPlotItem item)
        {
            // Generic logs carry no unit for any item.
            return UnitType.None;
        }

        public GenericLog() { }
        /// <summary>
        /// Wraps the single null value in a one-element array for the base constructor.
        /// </summary>
        public GenericLog(string fileName, string wellboreName, double nullValue, Dictionary<string, string> units, Dictionary<string, double[]> values, Dictionary<string, string[]> valuesString, string depthKey, UnitSystem depthUnitSystem) : base(fileName, wellboreName, new []{nullValue}, units, values, valuesString, depthKey, depthUnitSystem) { }
        public GenericLog(string fileName, string wellboreName, double[] nullValues, Dictionary<string, string> units, Dictionary<string, double[]> values, Dictionary<string, string[]> valuesString, string depthKey, UnitSystem depthUnitSystem) : base(fileName, wellboreName, nullValues, units, values, valuesString, depthKey, depthUnitSystem) { }
        
        public static AbstractLog Parse(string fileName, string logRaw)
        {
            return Parse(fileName, logRaw, 0);
        }

        public static AbstractLog Parse(string fileName, string logRaw, int skipLines)
        {
            // The text after the last dot, lowercased: "Well.A.LAS" gives "las", and a name
            // without a dot gives the whole name.
            var fileType = fileName.Split('.').Last().ToLower();
          
            

            ILog ParseLog()
            {
                if (logRaw.IsNullOrWhitespace())
                {
                    throw new MissingReferenceException("AbstractLog.Parse: logRaw is empty");
                }

                // LAS and DEV text both go to LogIoDev; any other extension throws
                // NotImplementedException.
                ILog newLog = fileType switch
                {
                    "csv" => LogIoCsv.LoadFromStream(logRaw),
                    "las" => LogIoDev.LoadFromStream(logRaw),
                    "dev" => LogIoDev.LoadFromStream(logRaw),
                    _ => throw new NotImplementedException($"File type not supported: {fileType}, {fileName}"),
                };
                return newLog;
            }

            var newLog = ParseLog();
            // Overwrites whatever name the reader set with the given file name.
            newLog.FileName = fileName;

            // The as cast gives null if the reader's log does not derive from AbstractLog.
            return newLog as AbstractLog;
        }
    }
}
