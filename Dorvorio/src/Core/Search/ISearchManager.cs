using GeoJSON.Net.Feature;
using Dorvorio.Pres.MapObjects;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;

/*
Interface for making text queries about objects - this will be used in-
application to allow searching for data on the cloud and locally.
*/

namespace Dorvorio.Core.Search
{
    /// <summary>
    /// A text index over map features, grouped by data type so each type can be dropped as a whole.
    /// </summary>
    public interface ISearchManager
    {
        void AddToSearch(Feature[] features, DataType type);
        void RemoveDataType(DataType dataType);
        void RemoveKeys(MapObject[] mapObjects);
        /// <summary>
        /// The option picks exact, substring or prefix matching on the key.
        /// </summary>
        FeatureCollection Search(string key, SearchOptions option);
    }
}
