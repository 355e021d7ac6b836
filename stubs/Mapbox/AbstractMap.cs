// Stand-in for the Mapbox Unity SDK: Mapbox.Unity.Map's map component, a plain one that keeps its
// centre, zoom and layer settings and converts between geo and world positions with Web Mercator.
// No tiles are fetched or drawn.
using System;
using System.Collections.Generic;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Map
{
    public class AbstractMap : MonoBehaviour
    {
        /// <summary>World units one tile spans at the map's zoom.</summary>
        [SerializeField] private float _unityTileSize = 100f;

        private Material _tileMaterial;

        public event Action OnInitialized;
        public event Action OnUpdated;

        public Vector2d CenterMercator { get; private set; }
        public float Zoom { get; private set; }

        /// <summary>World units per Mercator metre; set when the map is initialized or rescaled.</summary>
        public float WorldRelativeScale { get; private set; } = 1f;

        public ImageryLayer ImageLayer { get; } = new ImageryLayer();
        public TerrainLayer Terrain { get; } = new TerrainLayer();
        public VectorLayer VectorData { get; } = new VectorLayer();

        public Material TileMaterial => _tileMaterial ??= new Material(Shader.Find("Standard"));

        public void SetLoadingTexture(Texture2D texture)
        {
        }

        /// <summary>Centres the map and sets its zoom and world scale, then raises OnInitialized.</summary>
        public void Initialize(Vector2d latLon, int zoom)
        {
            SetCenterAndScale(latLon, zoom);
            OnInitialized?.Invoke();
        }

        /// <summary>Re-centres and re-scales the map to the position and zoom, then raises OnUpdated.</summary>
        public void UpdateMap(Vector2d latLon, float zoom)
        {
            SetCenterAndScale(latLon, zoom);
            OnUpdated?.Invoke();
        }

        /// <summary>
        /// Changes only the zoom (the detail of the tiles): centre and world scale stay, so world
        /// positions already placed keep their geo positions.
        /// </summary>
        public void UpdateMapButSkipScalingStep(Vector2d latLon, float zoom)
        {
            Zoom = zoom;
            OnUpdated?.Invoke();
        }

        public Vector3 GeoToWorldPosition(Vector2d latitudeLongitude, bool queryHeight = true)
        {
            var local = Conversions.GeoToWorldPosition(latitudeLongitude, CenterMercator, WorldRelativeScale);
            return transform.TransformPoint(local);
        }

        public Vector2d WorldToGeoPosition(Vector3 realworldPoint)
        {
            var local = transform.InverseTransformPoint(realworldPoint);
            return Conversions.WorldToGeoPosition(local, CenterMercator, WorldRelativeScale);
        }

        private void SetCenterAndScale(Vector2d latLon, float zoom)
        {
            CenterMercator = Conversions.LatLonToMeters(latLon);
            Zoom = zoom;
            WorldRelativeScale = (float)(_unityTileSize / Conversions.TileSizeInMeters(zoom));
        }
    }

    /// <summary>The map's imagery settings: the style id the tiles would come from; quality flags change nothing.</summary>
    public class ImageryLayer
    {
        public string LayerSourceId { get; private set; }

        public void SetLayerSource(string styleId) => LayerSourceId = styleId;

        public void UseRetina(bool useRetina)
        {
        }

        public void UseCompression(bool useCompression)
        {
        }

        public void UseMipMap(bool useMipMap)
        {
        }
    }

    public interface IGlobeTerrainLayer
    {
        float EarthRadius { get; }
    }

    /// <summary>The map's terrain: flat, or a sphere of EarthRadius world units for a globe.</summary>
    public class TerrainLayer : IGlobeTerrainLayer
    {
        public float EarthRadius { get; set; } = 1000f;
    }

    /// <summary>The map's vector feature layers (none are loaded by the stand-in).</summary>
    public class VectorLayer
    {
        private readonly List<VectorSubLayerProperties> _subLayers = new List<VectorSubLayerProperties>();

        public IEnumerable<VectorSubLayerProperties> GetAllFeatureSubLayers() => _subLayers;
    }

    public class VectorSubLayerProperties
    {
        public void SetActive(bool active)
        {
        }
    }
}
