/*
 * Wellpath contract: the cloud fetch by Guid returns nothing, leaving OnWellpathLoaded as this
 * interface's channel for its result, while text loading returns an IWellpathRaw directly and
 * retrieval looks wellpaths up by name or returns them all.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Models.Wellpath;

namespace Dorvorio.Core.NPD.Wells
{
    public interface IWellpathManager
    {
        #region Delegates
        Action<IWellpathRaw> OnWellpathLoaded { get; set; }
        #endregion
        
        #region API Funcs
        void GetWellpathFromCloud(Guid id);
        #endregion
        
        #region Loading
        IWellpathRaw LoadWellpathRawFromText(string source);
        void LoadMultipleWellpathsFromFiles(string source);
        #endregion
        
        #region Retrieval
        IList<IWellpathRaw> GetAllWellpaths();
        IWellpathRaw GetWellpath(string name);
        #endregion
    }
}
