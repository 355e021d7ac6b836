/*
 * Reads each file in one folder into a log through a single reader built in the constructor and
 * reused for every load, skipping names ending in .zip, and returns the logs in the order the
 * directory listing gives them.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine.Networking;

using Dorvorio.Models.WellLogs;

namespace Dorvorio.IO.LAS
{
    /// <summary>
    /// Used to fetch development las files from dev file-system
    /// </summary>
    public class LasCollectionIoDev : ILasCollectionIo
    {
        #region Fields

        private readonly ILogIo _logIo;

        #endregion

        public LasCollectionIoDev()
        {
            _logIo = DataManagerIoFactory.GetLasIo(Shared.Models.Internal.DataManagement.DataFormat.GeoLogFile);
        }

        public IList<ILog> Load(string sourceFolder)
        {
            var result = new List<ILog>();
            string[] allFiles = Directory.GetFiles(sourceFolder);

            foreach (var file in allFiles)
            {
                // The suffix check is case-sensitive, so a file ending in .ZIP is still passed to
                // the reader.
                if (!file.EndsWith(".zip"))
                {
                    var log = _logIo.LoadFromDisk(file);
                    result.Add(log);
                }
            }
            return result;
        }
    }
}
