// Stand-in for the Mapbox Unity SDK: namespaces the project imports but uses nothing from.
namespace Mapbox.Map
{
    internal static class MapboxMapNamespace { }
}

namespace Mapbox.Json
{
    internal static class MapboxJsonNamespace { }
}

namespace Mapbox.Directions
{
    internal static class MapboxDirectionsNamespace { }
}

namespace Mapbox.VectorTile.ExtensionMethods
{
    internal static class MapboxVectorTileExtensionsNamespace { }
}

namespace Mapbox.Unity.MeshGeneration.Data
{
    internal static class MapboxMeshGenerationDataNamespace { }
}

namespace Mapbox.Unity.MeshGeneration.Factories
{
    internal static class MapboxMeshGenerationFactoriesNamespace { }
}
