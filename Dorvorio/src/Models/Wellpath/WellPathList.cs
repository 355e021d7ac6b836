/*
 * A serializable list of raw wellpaths; the second constructor copies the given list's items.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Models.Wellpath
{
    [Serializable]
    public class WellPathList : List<IWellpathRaw>
    {
        public WellPathList() { }

        public WellPathList(IList<IWellpathRaw> wellList) : base(wellList) { }
    }
}
