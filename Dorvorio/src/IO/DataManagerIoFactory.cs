/*
 * Maps a DataFormat to a reader for each kind of well data, building a fresh object on every call.
 * Dev is accepted by the log, log collection and wellpath readers, but not by the welltops one.
 */
using System;
using Dorvorio.IO.LAS;
using Dorvorio.IO.NPD.Welltops;
using Dorvorio.IO.Wellpath;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.IO
{
    /// <summary>
    /// Picks the reader for a data format. A format with no reader throws NotSupportedException.
    /// </summary>
    public static class DataManagerIoFactory
    {
        public static ILogIo GetLasIo(DataFormat format)
        {
            switch (format)
            {
                // Dev and GeoLogFile share the DEV log reader.
                case DataFormat.Dev:
                case DataFormat.GeoLogFile:
                    return new LogIoDev();
                case DataFormat.Csv:
                    return new LogIoCsv();
                default:
                    // The message names the format, so a failed import shows which format was
                    // asked for.
                    throw new NotSupportedException($"No log reader for {format}");
            }
        }

        public static ILasCollectionIo GetLasCollectionIo(DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Dev:
                case DataFormat.GeoLogFile:
                    return new LasCollectionIoDev();
                default:
                    throw new NotSupportedException($"No log collection reader for {format}");
            }
        }

        public static IWellpathCollectionIo GetWellpathCollectionIo(DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Dev:
                // WellpathPetrelDev and plain Dev both go to the Petrel deviation reader.
                case DataFormat.WellpathPetrelDev:
                    return new WellpathCollectionIoPetrelDev();
                default:
                    throw new NotSupportedException($"No wellpath reader for {format}");
            }
        }

        public static IWelltopsIO GetWelltopsIo(DataFormat format)
        {
            switch (format)
            {
                // Csv is the only welltops format here.
                case DataFormat.Csv:
                    return new WelltopsIoCsv();
                default:
                    throw new NotSupportedException($"No welltops reader for {format}");
            }
        }
    }
}
