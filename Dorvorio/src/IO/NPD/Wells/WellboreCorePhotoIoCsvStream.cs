/*
 * Wraps a CSV string as a UTF-8 stream and hands it to WellboreCorePhotoIoUtils.Parse. That parser
 * catches its own row errors, so the log-and-rethrow here only sees failures outside it, such as a
 * null source string.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorvorio.Models.NPD.Wells;
using UnityEngine;

namespace Dorvorio.IO.NPD.Wells
{
    public class WellboreCorePhotoIoCsvStream : IWellCorePhotoIo
    {
        public List<IWellboreCorePhoto> Load(string source)
        {
            List<IWellboreCorePhoto> coreList = new List<IWellboreCorePhoto>();

            try
            {
                coreList = WellboreCorePhotoIoUtils.Parse(
                    new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source)))
                    );

            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                throw;
            }

            return coreList;
        }
    }
}
