/*
 * Draws a polygon map object as pooled line objects, pooled mesh objects, or both, depending on
 * the sub-layer's polygon render type. LayerInit records that type and subscribes to changes of
 * render type and line thickness. InitParts then draws outline and/or fill, and adds each piece to
 * a typed list and to the generic lists the base class reads. Every drawn piece also gets a
 * highlight LineRenderer. A render-type change returns all parts to the factory before redrawing,
 * so ClearParts must return each pooled object before the lists are emptied.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.GeoJson.Visualizers
{
    public class PolygonVisualizer : MapObjectVisualizer
    {
        /// <summary>
        /// The generic lists feed Parts and ContrastParts. The typed lists hold the same objects so
        /// that ClearParts can return each one to its own pool and SetLineThickness can reach only
        /// the lines.
        /// </summary>
        private readonly List<MapObjectVisualizerPart> _activeParts = new();
        private readonly List<MapObjectVisualizerPart> _activeContrastParts = new();
        private readonly List<MeshObject> _activeMeshParts = new();
        private readonly List<LineObject> _activeLineParts = new();
        private readonly List<LineObject> _activeContrastLineParts = new();
        private readonly List<LineRenderer> _activeLinesHighlights = new();
        private PolygonRenderType _renderType;
        private EditableSubLayerSettings _layerSettings;
        
        private IPolygonModel _model;
        [SerializeField] private GameObject _lineHighlight;
        [SerializeField] private Material _highlightMaterial;
        [SerializeField] private ObjectSizeScaler _spriteScaler; 
        protected override bool HasMaterialTarget => _activeParts.Count > 0;
        protected override IEnumerable<MapObjectVisualizerPart> Parts => _activeParts;
        protected override IEnumerable<MapObjectVisualizerPart> ContrastParts => _activeContrastParts;

        /// <summary>
        /// Handlers are removed from the previously stored settings before being added to the new
        /// layer's. This way re-initialising never leaves handlers on an old layer and never
        /// doubles them on the same one.
        /// </summary>
        protected override void LayerInit(SubLayer layer)
        {
            // Old parts go back to the factory before Setup draws the new type. Material and
            // highlight-fade state are then applied again to the new parts.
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
            // Only records the type here; InitParts reads it to choose what to draw.
            _renderType = _layerSettings.PolygonRenderType;
        }

        protected override void InitParts()
        {
            // With isContrast the outlines go to the contrast lists, which ContrastParts exposes;
            // otherwise they go to the main lists.
            void DrawLineData(bool isContrast)
            {
                for (int i = 0; i < _model.LineData.Length; i++)
                {
                    LineObject lineObject = VisualizerFactory.GetLineObject(transform);
                    lineObject.Init(MapObject.Layer.Settings.LineThickness, _model.LoopLine);
                    lineObject.SetPoints(_model.LineData[i]);
                    (isContrast ? _activeContrastLineParts : _activeLineParts).Add(lineObject);
                    (isContrast ? _activeContrastParts : _activeParts).Add(lineObject);
                    // Each outline ring i also gets a highlight renderer built from the same
                    // LineData entry.
                    LineHighlightInit(i);
                }
                // Applies the layer's current thickness once all lines exist, through the same
                // method that handles later thickness changes.
                SetLineThickness(_layerSettings.LineThickness);
            }

            void DrawPolygonData()
            {
                MeshData[] meshDatas = _model.GeoMeshData;
                for (int i = 0; i < meshDatas.Length; i++)
                {
                    MeshObject meshObject = VisualizerFactory.GetMeshObject(transform);
                    meshObject.MeshData = meshDatas[i];
                    _activeMeshParts.Add(meshObject);
                    _activeParts.Add(meshObject);
                    // The mesh index i is also used to index LineData, so this needs at least as
                    // many LineData entries as GeoMeshData entries.
                    LineHighlightInit(i);
                }
            }

            // Both helpers read _model, so it is set before the switch; a map object that is not
            // an IPolygonModel leaves it null.
            _model = MapObject as IPolygonModel;
            switch (_renderType)
            {
                case PolygonRenderType.Outline:  DrawLineData(isContrast: false); return;
                case PolygonRenderType.Fill:  DrawPolygonData(); return;
                // Both helpers run here, so each index gets two highlight renderers, one from the
                // outline pass and one from the fill pass.
                case PolygonRenderType.FillAndOutline:
                    DrawLineData(isContrast: true);
                    DrawPolygonData(); return;
                default: throw new NotSupportedException($"Cannot render PolygonVisualizer as {_renderType}");
            }
        }
        
        /// <summary>
        /// Takes a pooled LineRenderer under the first child of this transform, so that child must
        /// exist. It draws ring i in local space, offset by the negative of this object's world X
        /// and Z; a visualizer at x=100, z=50 puts the renderer at (-100, 0, -50).
        /// </summary>
        private void LineHighlightInit(int i, float lineWidth = 1f)
        {
            LineRenderer lineRenderer = VisualizerFactory.GetLineRenderer(transform.GetChild(0).gameObject.transform);
            lineRenderer.loop = false;
            lineRenderer.useWorldSpace = false;
            lineRenderer.SetPoints(_model.LineData[i].ToArray());
            lineRenderer.transform.localPosition = new Vector3(-gameObject.transform.position.x, 0, -gameObject.transform.position.z);
            // Setting _Color on the sharedMaterial changes the material asset itself, so every
            // renderer using _highlightMaterial shows that same colour.
            lineRenderer.sharedMaterial = _highlightMaterial;
            lineRenderer.sharedMaterial.SetColor("_Color", _highlightedColor);
            _activeLinesHighlights.Add(lineRenderer);
            // The width goes to a LineRendererScaler on the renderer's object, with 1 as the
            // default.
            lineRenderer.gameObject.EnsureComponent<LineRendererScaler>().LineWidth = lineWidth;
        }
        
        /// <summary>
        /// Covers both lists because outlines sit in the contrast list in FillAndOutline mode and
        /// in the main list in Outline mode. Union skips duplicates.
        /// </summary>
        private void SetLineThickness(float width)
        {
            foreach (LineObject line in _activeLineParts.Union(_activeContrastLineParts))
            {
                line.Width = width;
            }
        }

        /// <summary>
        /// Highlight state only toggles the serialized _lineHighlight object; faded and default
        /// both hide it.
        /// </summary>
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
        /// Returns each pooled object to its factory pool through its typed list, then empties
        /// every list. The generic lists hold the same objects, so they are only cleared.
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
    }
}
