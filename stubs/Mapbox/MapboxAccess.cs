// Stand-in for the Mapbox Unity SDK: Mapbox.Unity's access point. No tiles are fetched, so there is
// no cache to clear.
namespace Mapbox.Unity
{
    public class MapboxAccess
    {
        private static MapboxAccess _instance;

        public static MapboxAccess Instance => _instance ??= new MapboxAccess();

        public void ClearAllCacheFiles()
        {
        }
    }
}
