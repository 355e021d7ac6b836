/*
 * Declares wellpath loading. GetWellpathFromCloud returns void, and OnWellpathLoaded is typed to
 * receive an IWellpathRaw. Local loading parses text or files, and results are read back as a list
 * or by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DotSpatial.Projections;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Common;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Models.Wellpath;
using Dorvorio.Pres.MapObjects;
using Newtonsoft.Json;
using UnityEngine;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;
using Dorvorio.Pres.MapObjects.WellboreData;
using UnityEngine.Experimental.AI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object; 

/*
Interface for getting trajectory data of wellbores.
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IWellpathManager
    {
        Action<IWellpathRaw> OnWellpathLoaded { get; set; }
        void GetWellpathFromCloud(Guid id);
        IWellpathRaw LoadWellpathRawFromText(string source);
        void LoadMultipleWellpathsFromFiles(string source);
        IList<IWellpathRaw> GetAllWellpaths();
        IWellpathRaw GetWellpath(string name);
    }
}
