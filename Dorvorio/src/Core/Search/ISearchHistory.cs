using System.Collections.Generic;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.MapObjects;
using UnityEngine.Serialization;
using Newtonsoft.Json;
using UnityEngine; 
 
/* 
Interface for spying on which search results have been clicked. 
*/

namespace Dorvorio.Core.Search
{
    public interface ISearchHistory
    {
        /// <summary>
        /// Maps each clicked result key to its number of clicks.
        /// </summary>
        Dictionary<string, int> SearchHistory { get; }
    }
}
