/*
 * Match modes for text search (exact, contains or starts-with) taken by ISearchManager.Search.
 */
namespace Dorvorio.Core.Search {
    
    public enum SearchOptions {
        EXACT, CONTAINS, STARTS_WITH
    }
    
}
