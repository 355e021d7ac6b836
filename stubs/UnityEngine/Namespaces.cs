// Plain stand-in for the Unity engine: namespaces the code imports but whose types it does not use;
// each holds one empty type so the import resolves.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Experimental.AI
{
    public struct NavMeshLocation
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
