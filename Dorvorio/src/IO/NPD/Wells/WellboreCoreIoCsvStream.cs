/*
 * Turns CSV text held in a string into wellbore core records by wrapping it as a UTF-8 stream for
 * WellboreCoreIoUtils.Parse; any parse failure is logged with its message and rethrown to the
 * caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorvorio.Models.NPD.Wells;
using UnityEngine;

namespace Dorvorio.IO.NPD.Wells
{
    public class WellboreCoreIoCsvStream : IWellboreCoreIo
    {
        public List<IWellboreCore> Load(string source)
        {
            List<IWellboreCore> coreList = new List<IWellboreCore>();

            try
            {
                coreList = WellboreCoreIoUtils.Parse(
                    new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source)))
                    );

            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                throw;
            }

            return coreList;
        }
    }
}
