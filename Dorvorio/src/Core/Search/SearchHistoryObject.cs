/*
 * Wraps a dictionary from string keys to integer values so it can be passed around as an
 * ISearchHistory.
 */
using System.Collections.Generic;

namespace Dorvorio.Core.Search
{
    public class SearchHistoryObject : ISearchHistory
    {
        public SearchHistoryObject(Dictionary<string, int> searchHistory)
        {
            SearchHistory = searchHistory;
        }
        
        public SearchHistoryObject(ISearchHistory history)
        {
            // Assigns the other history's dictionary reference, so both objects share one
            // dictionary and a change made through either shows in both.
            SearchHistory = history.SearchHistory;
        }
        
        public Dictionary<string, int> SearchHistory { get; }
    }
}
