/*
 * Opens the CSV at the given path as UTF-8 and hands the reader to WellboreCoreIoUtils.Parse,
 * which builds the list; the reader closes when parsing ends or throws.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorvorio.Models.NPD.Wells;
using UnityEngine;

namespace Dorvorio.IO.NPD.Wells
{
    public class WellboreCoreIoCsvFile : IWellboreCoreIo
    {
        /// <summary>
        /// A missing file or folder is logged and gives an empty list; any other error is logged
        /// and rethrown.
        /// </summary>
        public List<IWellboreCore> Load(string source)
        {       
            // Starts empty so a missing file or folder still returns a non-null list.
            List<IWellboreCore> coreList = new List<IWellboreCore>();

            try
            {
                using var reader = new StreamReader(source, Encoding.UTF8);
                coreList = WellboreCoreIoUtils.Parse(reader);

            }
            catch (DirectoryNotFoundException e)
            {
                // Both not-found cases print to the console rather than the Unity log.
                System.Console.WriteLine("Error reading CSV file: " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                System.Console.WriteLine("Error reading CSV file: " + e.Message);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                // A bare throw keeps the original stack trace.
                throw;
            }

            return coreList;
        }
    }
}
