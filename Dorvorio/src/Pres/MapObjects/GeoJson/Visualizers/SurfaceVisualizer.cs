/*
 * Draws a geological surface map object. Outline and/or fill follow the sub-layer's render type,
 * as for polygons, but the fill merges every mesh piece into one mesh with UVs that span the
 * combined bounds. The fill material is built from the surface's height map, hillshade and outline
 * textures. MapObjectInit subscribes to the surface's events for settings changes, hover, contour
 * generation and contour visibility, and OnDisable removes those handlers and destroys the contour
 * lines. While hovered, extra outline renderers are shown and are returned when the hover ends.
 * Contours are requested from the surface manager, and the callback builds them as children of
 * _surfaceContour.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers;
using Dorvorio.Pres.Utils;
using Mapbox.Unity.Utilities;
using UnityEngine;

#endregion

namespace Dorvorio.Pres.MapObjects.GeoJson.Visualizers
{
    public class SurfaceVisualizer : MapObjectVisualizer
    {
        private readonly List<MapObjectVisualizerPart> _activeParts = new();
        private readonly List<MapObjectVisualizerPart> _activeContrastParts = new();
        private readonly List<MeshObject> _activeMeshParts = new();
        private readonly List<LineObject> _activeLineParts = new();
        private readonly List<LineObject> _activeContrastLineParts = new();
        private readonly List<LineRenderer> _activeLinesHighlights = new();
        /// <summary>
        /// Hover outlines live only in this list. ClearParts leaves them alone, and only
        /// HoverSurface(false) returns them to the factory.
        /// </summary>
        private readonly List<LineRenderer> _activeLinesHovered = new();
        private PolygonRenderType _renderType;
        private EditableSubLayerSettings _layerSettings;

        private IPolygonModel _model;
        /// <summary>
        /// Shown only in the highlighted state. While it is active, HoverSurface adds no hover
        /// outlines.
        /// </summary>
        [SerializeField] private GameObject _lineHighlight;
        /// <summary>
        /// Container for the generated contour line objects. ClearContours destroys its children,
        /// and RefreshContours shows or hides it.
        /// </summary>
        [SerializeField] private GameObject _surfaceContour;
        [SerializeField] private Material _highlightMaterial;
        [SerializeField] private ObjectSizeScaler _spriteScaler;
        protected override bool HasMaterialTarget => _activeParts.Count > 0;
        protected override IEnumerable<MapObjectVisualizerPart> Parts => _activeParts;
        protected override IEnumerable<MapObjectVisualizerPart> ContrastParts => _activeContrastParts;

        /// <summary>
        /// Same pattern as for polygons: handlers are removed from the previously stored settings
        /// before being added to the new layer's, so they never pile up.
        /// </summary>
        protected override void LayerInit(SubLayer layer)
        {
            void SetVisualizerType(PolygonRenderType type)
            {
                _renderType = type;
                ClearParts();
                Setup();
                ForceUpdateMaterial();
                RefreshHighlightFade();
            }

            if (_layerSettings != null)
            {
                _layerSettings.WatchablePolygonRenderType.OnChanged -= SetVisualizerType;
                _layerSettings.WatchableLineThickness.OnChanged -= SetLineThickness;
            }

            layer.Settings.WatchablePolygonRenderType.OnChanged += SetVisualizerType;
            layer.Settings.WatchableLineThickness.OnChanged += SetLineThickness;
            _layerSettings = layer.Settings;
            _renderType = _layerSettings.PolygonRenderType;
        }

        /// <summary>
        /// Does anything only for a GeologicalSurface. It first normalises the UVs of each mesh
        /// piece, then subscribes the four handlers that OnDisable later removes. These
        /// subscriptions happen whether or not contours are drawn.
        /// </summary>
        protected override void MapObjectInit(MapObject mapObject)
        {
            if (mapObject is GeologicalSurface surface)
            {
                if (mapObject is IPolygonModel model)
                {
                    foreach (MeshData mdResult in model.GeoMeshData)
                    {
                        mdResult.NormalizeUvs();
                    }
                }

                surface.OnSurfacesSettingsChange += ForceUpdateMaterial;
                surface.IsHovered.OnChanged += HoverSurface;
                surface.GenerateContours += GenerateContours;
                surface.EnableContours += RefreshContours;
                // When the surface allows a visualizer and contours are toggled on, cached
                // contours are drawn right away. With none cached, GenerateContours fetches them
                // without a loading bar.
                if (surface.CanGetVisualizer.Value &&
                    surface.SurfaceObject2D.SurfacePopupUserSettings.ContoursToggle)
                {
                    _surfaceContour.SetActive(true);
                    if (surface.SurfaceObject2D.SurfaceContours != null)
                    {
                        surface.SurfaceObject2D.GenerateLines(_surfaceContour, surface.SurfaceObject2D.SurfaceContours,
                            surface.SurfaceObject2D.SurfacePopupUserSettings.ContoursIntervalRange);
                    }
                    else
                    {
                        GenerateContours(isGenerateContour: true, null, surface);
                    }
                }
            }
        }

        /// <summary>
        /// On hover start, adds one renderer per LineData ring, but only while _lineHighlight is
        /// hidden and this GameObject's name equals the map object's name. On hover end, returns
        /// all hover renderers and empties the list. _model is read here instead of relying on
        /// InitParts having set it.
        /// </summary>
        private void HoverSurface(bool value)
        {
            _model = MapObject as IPolygonModel;
            if (value)
            {
                if (!_lineHighlight.activeSelf)
                {
                    for (int i = 0; i < _model.LineData.Length; i++)
                    {
                        // This check does not depend on i, so it passes or fails for every ring
                        // alike.
                        if (gameObject.name.Equals((string)MapObject.Name))
                        {
                            LineRenderer lineRenderer = VisualizerFactory.GetLineRenderer(gameObject.transform);
                            lineRenderer.loop = false;
                            lineRenderer.useWorldSpace = false;
                            lineRenderer.SetPoints(_model.LineData[i].ToArray());
                            // Same local-space offset as LineHighlightInit: the negative of this
                            // object's world X and Z, so world-coordinate points line up.
                            lineRenderer.transform.localPosition = new Vector3(-gameObject.transform.position.x, 0,
                                -gameObject.transform.position.z);
                            lineRenderer.sharedMaterial = MaterialFactory.UnlitHighlightable(new Color(0, 235, 255));
                            lineRenderer.sharedMaterial.SetFloat("_alpha", 0.4f);
                            lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                            lineRenderer.receiveShadows = false;
                            // Hover outlines are width 2, against the default of 1 for highlight
                            // renderers.
                            lineRenderer.gameObject.EnsureComponent<LineRendererScaler>().LineWidth = 2f;
                            _activeLinesHovered.Add(lineRenderer);
                        }
                    }
                }
            }
            else
            {
                foreach (LineRenderer lineHighlight in _activeLinesHovered)
                {
                    VisualizerFactory.ReturnLineRenderer(lineHighlight);
                }

                _activeLinesHovered.Clear();
            }
        }

        /// <summary>
        /// The name check stops the request unless this visualizer's transform name matches the
        /// surface's name. The loading bar is optional; null skips showing and hiding it.
        /// </summary>
        private void GenerateContours(bool isGenerateContour, GameObject loadingBar, GeologicalSurface surfaceMapObject)
        {
            if (!isGenerateContour)
            {
                return;
            }

            if (transform.name != (string)surfaceMapObject.Name)
            {
                return;
            }

            var contoursToggle = surfaceMapObject.SurfaceObject2D.SurfacePopupUserSettings.ContoursToggle;
            // Clearing happens before the toggle check, so switching contours off still removes
            // the old lines.
            ClearContours(); // Always Clear Before Calling

            if (!contoursToggle)
                return;

            // The interval range from the popup settings is passed to the fetch and to
            // GenerateLines, so both use the same value.
            int contoursRange = surfaceMapObject.SurfaceObject2D.SurfacePopupUserSettings.ContoursIntervalRange;

            if (loadingBar != null)
            {
                loadingBar.SetActive(true);
            }

            // The fetch reports back through the callback, which hides the loading bar on both the
            // null path and the success path.
            DataManagerFactory.GetSurfaceManager().GetSurfaceContoursFromCloud(
                surfaceMapObject.SurfaceObject2D.SurfaceClient, 
                contoursRange,
                (SurfaceContours contourShp) =>
                {
                    // A null result draws nothing; the old contours were already cleared above, so
                    // none remain.
                    if (contourShp == null)
                    {
                        if (loadingBar != null)
                        {
                            loadingBar.SetActive(false);
                        }
                        return;
                    }
                    
                    _surfaceContour.SetActive(true);
                    surfaceMapObject.SurfaceObject2D.GenerateLines(_surfaceContour, contourShp, contoursRange);
                    if (loadingBar != null)
                    {
                        loadingBar.SetActive(false);
                    }
            
                    // Raising this event runs ForceUpdateMaterial on this visualizer, which
                    // subscribed to it in MapObjectInit.
                    surfaceMapObject.OnSurfacesSettingsChange?.Invoke();
                });
        }

        /// <summary>
        /// Destroys every child of the contour container. Unity's Destroy takes effect after the
        /// current update loop, so childCount does not fall at once.
        /// </summary>
        private void ClearContours()
        {
            if (_surfaceContour.transform.childCount == 0) return;

            foreach (Transform child in _surfaceContour.transform.Children())
                UnityEngine.Object.Destroy(child.gameObject);
        }

        /// <summary>
        /// Shows or hides the container only once contours have been generated; with no children
        /// the call does nothing.
        /// </summary>
        private void RefreshContours(bool active)
        {
            if (_surfaceContour.transform.childCount == 0)
                return;
            _surfaceContour.SetActive(active);
        }

        protected override void InitParts()
        {
            void DrawLineData(bool isContrast)
            {
                for (int i = 0; i < _model.LineData.Length; i++)
                {
                    LineObject lineObject = VisualizerFactory.GetLineObject(transform);
                    lineObject.Init(MapObject.Layer.Settings.LineThickness, _model.LoopLine);
                    lineObject.SetPoints(_model.LineData[i]);
                    // Outline lines get a gray highlightable material directly, the same material
                    // UpdateMaterialProperties uses in Outline mode.
                    lineObject.AssignMaterial(MaterialFactory.UnlitHighlightable(Color.gray));
                    (isContrast ? _activeContrastLineParts : _activeLineParts).Add(lineObject);
                    (isContrast ? _activeContrastParts : _activeParts).Add(lineObject);
                    LineHighlightInit(i);
                }

                SetLineThickness(_layerSettings.LineThickness);
            }

            // Merges all pieces into one MeshData. Vertices and normals are concatenated, and each
            // triangle index is shifted by the number of vertices in the pieces before it. With
            // pieces of 4 and 3 vertices, the second piece's index 0 becomes 4.
            void DrawPolygonData()
            {
                MeshData[] meshDatas = _model.GeoMeshData;
                var vertexCount = meshDatas.Sum(md => md.VertexCount);
                var trianglesCount = meshDatas.Sum(md => md.GetTriangles().Length);
                // Normals are counted and copied by their own array lengths, so their offset runs
                // apart from the vertex offset.
                var normalsCount = meshDatas.Sum(md => md.GetNormals().Length);

                Vector3[] vertices = new Vector3[vertexCount];
                int[] traingles = new int[trianglesCount];
                Vector2[] uvs = new Vector2[vertexCount];
                Vector3[] normals = new Vector3[normalsCount];

                int vOffset = 0;
                int nOffset = 0;
                int tOffset = 0;

                foreach (MeshData md in meshDatas)
                {
                    Array.Copy(md.GetVertices(), 0, vertices, vOffset, md.VertexCount);
                    Array.Copy(md.GetNormals(), 0, normals, nOffset, md.GetNormals().Length);
                    var ts = md.GetTriangles();
                    for (int i = 0; i < ts.Length; i++)
                    {
                        traingles[tOffset + i] = ts[i] + vOffset;
                    }

                    vOffset += md.VertexCount;
                    nOffset += md.GetNormals().Length;
                    tOffset += ts.Length;
                }

                // The bounds start as a zero-size box at vertex 0, so at least one vertex is
                // required; the loop then grows it to enclose every vertex.
                var bounds = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices)
                    bounds.Encapsulate(v);

                // Each vertex is mapped into 0–1 across the combined bounds, and only the X and Z
                // ratios become the UV. With bounds running from x=10 to x=30, a vertex at x=15
                // gets u=0.25.
                for (int i = 0; i < vertices.Length; i++)
                {
                    var size = bounds.size;
                    var uvRawVector = new Vector3(
                        (vertices[i].x - bounds.min.x) / size.x,
                        (vertices[i].y - bounds.min.y) / size.y,
                        (vertices[i].z - bounds.min.z) / size.z
                    );

                    uvs[i] = new Vector2(uvRawVector.x, uvRawVector.z);
                }

                MeshData mdResult = new(vertices, traingles, uvs, normals);

                MeshObject meshObject = VisualizerFactory.GetMeshObject(transform);
                meshObject.MeshData = mdResult;
                _activeMeshParts.Add(meshObject);
                _activeParts.Add(meshObject);
                // The merged fill gets a single highlight renderer, built from LineData ring 0.
                LineHighlightInit(0);
            }

            // _model is set before the switch because both helpers read it.
            _model = MapObject as IPolygonModel;
            switch (_renderType)
            {
                case PolygonRenderType.Outline:
                    DrawLineData(isContrast: false);
                    return;
                case PolygonRenderType.Fill:
                    DrawPolygonData();
                    return;
                case PolygonRenderType.FillAndOutline:
                    DrawLineData(isContrast: true);
                    DrawPolygonData();
                    return;
                default: throw new NotSupportedException($"Cannot render PolygonVisualizer as {_renderType}");
            }
        }

        /// <summary>
        /// Same as the polygon highlight setup: a pooled renderer under the first child, ring i in
        /// local space, offset by the negative of this object's world X and Z, with the shared
        /// highlight material recoloured.
        /// </summary>
        private void LineHighlightInit(int i, float lineWidth = 1f)
        {
            LineRenderer lineRenderer = VisualizerFactory.GetLineRenderer(transform.GetChild(0).gameObject.transform);
            lineRenderer.loop = false;
            lineRenderer.useWorldSpace = false;
            lineRenderer.SetPoints(_model.LineData[i].ToArray());
            lineRenderer.transform.localPosition = new Vector3(-gameObject.transform.position.x, 0,
                -gameObject.transform.position.z);
            lineRenderer.sharedMaterial = _highlightMaterial;
            lineRenderer.sharedMaterial.SetColor("_Color", _highlightedColor);
            _activeLinesHighlights.Add(lineRenderer);
            lineRenderer.gameObject.EnsureComponent<LineRendererScaler>().LineWidth = lineWidth;
        }

        /// <summary>
        /// Reached both from InitParts and from the layer's line-thickness setting; it covers main
        /// and contrast outlines.
        /// </summary>
        private void SetLineThickness(float width)
        {
            foreach (LineObject line in _activeLineParts.Union(_activeContrastLineParts))
            {
                line.Width = width;
            }
        }

        public override void SetHighlightedVisualizerActive()
        {
            _lineHighlight.SetActive(true);
        }

        public override void SetFadedVisualizerActive()
        {
            _lineHighlight.SetActive(false);
        }

        public override void SetDefaultVisualizerActive()
        {
            _lineHighlight.SetActive(false);
        }

        /// <summary>
        /// In Outline mode only the gray line material is applied. Otherwise the surface material
        /// is built from the surface's textures; a missing surface only logs and returns, leaving
        /// the current materials in place, and a missing texture throws. The parameter is replaced
        /// by a new Surface-type MaterialProperties with the same colours and this object's content
        /// id. That replacement stays local to this call.
        /// </summary>
        protected override void UpdateMaterialProperties(MaterialProperties properties, Material material,
            Material contrastMaterial = null)
        {
            if (_renderType == PolygonRenderType.Outline)
            {
                properties.UpdateMaterial(MaterialFactory.UnlitHighlightable(Color.gray), contrastMaterial);
            }
            else
            {
                // Looks up the surface by this map object's ContentId; the lookup can return null.
                var surf = DataManagerFactory.GetSurfaceManager().GetSurface(MapObject.ContentId);
                if (surf == null)
                {
                    Debug.LogError("Surface object not found");
                    return;
                }

                var heightMap = surf.GetSurfaceHeightMapClass().GetHeightMapTexture2D() ??
                                throw new ArgumentNullException("HeightMap texture not found in SurfaceVisualizer");
                var hillshade = surf.GetSurfaceHeightMapClass().GetHillshadeTexture2D() ??
                                throw new ArgumentNullException("Hillshade texture not found in SurfaceVisualizer");
                var outline = surf.GetSurfaceHeightMapClass().GetOutlineMapTexture2D() ??
                              throw new ArgumentNullException("Outline texture not found in SurfaceVisualizer");

                // The material argument is replaced by the surface material, which is then
                // assigned to the parts and the properties.
                material = MaterialFactory.SurfaceObject2dMaterial(heightMap, outline, hillshade);

                AssignMaterial(material, contrastMaterial);

                properties = new MaterialProperties(properties.Colors, MaterialType.Surface);
                properties.MapObjectContentId = MapObject.ContentId;
                properties.UpdateMaterial(material, contrastMaterial);
            }
        }

        /// <summary>
        /// Returns drawn parts and highlight renderers only. Hover renderers and contour children
        /// are left for HoverSurface and ClearContours.
        /// </summary>
        public override void ClearParts()
        {
            foreach (MeshObject meshObject in _activeMeshParts)
            {
                VisualizerFactory.ReturnMeshObject(meshObject);
            }

            foreach (LineObject lineObject in _activeLineParts)
            {
                VisualizerFactory.ReturnLineObject(lineObject);
            }

            foreach (LineObject lineObject in _activeContrastLineParts)
            {
                VisualizerFactory.ReturnLineObject(lineObject);
            }

            foreach (LineRenderer lineHighlight in _activeLinesHighlights)
            {
                VisualizerFactory.ReturnLineRenderer(lineHighlight);
            }

            _activeParts.Clear();
            _activeContrastParts.Clear();
            _activeMeshParts.Clear();
            _activeLineParts.Clear();
            _activeContrastLineParts.Clear();
            _activeLinesHighlights.Clear();
        }

        /// <summary>
        /// Removes the same four handlers MapObjectInit added and destroys the contour lines, but
        /// only when the map object is a GeologicalSurface.
        /// </summary>
        private void OnDisable()
        {
            if (MapObject is GeologicalSurface surface)
            {
                surface.OnSurfacesSettingsChange -= ForceUpdateMaterial;
                surface.IsHovered.OnChanged -= HoverSurface;
                surface.GenerateContours -= GenerateContours;
                surface.EnableContours -= RefreshContours;
                ClearContours();
            }
        }
    }
}
