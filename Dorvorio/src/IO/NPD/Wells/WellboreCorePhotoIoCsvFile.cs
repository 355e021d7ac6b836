/*
 * Opens the CSV at the given path as UTF-8 and passes the reader to
 * WellboreCorePhotoIoUtils.Parse, which reads columns by header name and returns the photos parsed
 * before any failing row.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorvorio.Models.NPD.Wells;
using UnityEngine;

namespace Dorvorio.IO.NPD.Wells
{
    public class WellboreCorePhotoIoCsvFile : IWellCorePhotoIo
    {
        /// <summary>
        /// A missing file or folder is logged and gives an empty list; any other error is logged
        /// and rethrown.
        /// </summary>
        public List<IWellboreCorePhoto> Load(string source)
        {       
            // Starts empty so the not-found cases still return a non-null list.
            List<IWellboreCorePhoto> coreList = new List<IWellboreCorePhoto>();

            try
            {
                using var reader = new StreamReader(source, Encoding.UTF8);
                coreList = WellboreCorePhotoIoUtils.Parse(reader);

            }
            catch (DirectoryNotFoundException e)
            {
                Debug.LogError("Error reading CSV file, Directory not found: " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                Debug.LogError("Error reading CSV file, File not found: " + e.Message);
            }
            catch (System.Exception e)
            {
                // Passing the exception itself, not its message, puts its type and stack trace in
                // the log.
                Debug.LogError(e);
                throw;
            }

            return coreList;
        }
    }
}
