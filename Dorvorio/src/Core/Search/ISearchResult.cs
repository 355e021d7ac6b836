/*
Interface for what row of results (eg. fields) that needs to be displayed on the
Search page. This might contain other metadata too.
*/

namespace Dorvorio.Core.Search
{
    public interface ISearchResult
    {
        /// <summary>
        /// Expected to equal the number of entries in Items.
        /// </summary>
        int Count { get; }
        string[] Items {get;}
    }
}
