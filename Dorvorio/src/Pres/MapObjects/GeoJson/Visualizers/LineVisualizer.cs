/*
 * Draws a line-shaped map object as a set of pooled line parts, one per point array in the model.
 * MapObjectInit runs first and ties the layer's watchable thickness to SetLineThickness. InitParts
 * then creates the parts using the thickness the layer has at that moment. ClearParts hands the
 * parts back to the factory.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.GeoJson.Visualizers
{
    public class LineVisualizer : MapObjectVisualizer
	{
		private EditableSubLayerSettings _layerSettings;
		private readonly List<LineObject> _activeParts = new List<LineObject>();
		
		private ILineModel _line;
		
		private Material _savedMaterial;
		[SerializeField] private ObjectSizeScaler _spriteScaler;
		private List<LineRenderer> _lineRenderer = new List<LineRenderer>();
		
		/// <summary>
		/// False until InitParts has created at least one part, and false again after ClearParts
		/// empties the list.
		/// </summary>
		protected override bool HasMaterialTarget => _activeParts.Count > 0;
		
		protected override IEnumerable<MapObjectVisualizerPart> Parts => _activeParts;
		
		protected override void MapObjectInit(MapObject mapObject)
		{
			var layerSettings = mapObject.Layer.Settings;
			// Detach from the settings of the previously bound layer first, so a reused visualizer
			// does not stay subscribed to two layers or get the handler twice.
			if (_layerSettings != null)
			{
				_layerSettings.WatchableLineThickness.OnChanged -= SetLineThickness;
			}

			_layerSettings = layerSettings;
			layerSettings.WatchableLineThickness.OnChanged += SetLineThickness;
		}

		protected override void InitParts()
		{
			// Expects MapObject to implement ILineModel; if it does not, the cast gives null and
			// reading LineData throws.
			_line = MapObject as ILineModel;
			for (int i = 0; i < _line.LineData.Length; i++)
			{
				var line = VisualizerFactory.GetLineObject(transform);
				// Parts start with the thickness the layer has now; later changes arrive through
				// SetLineThickness.
				line.Init(MapObject.Layer.Settings.LineThickness, _line.LoopLine);
				line.SetPoints(_line.LineData[i]);
				_activeParts.Add(line);
				_lineRenderer.Add(line.gameObject.GetComponent<LineRenderer>());
			}
		}

		private void SetLineThickness(float width)
		{
			// Applies one width to every active part, so all segments of the line stay equally
			// thick.
			foreach (var line in _activeParts)
			{
				line.Width = width;
			}
		}

		/// <summary>
		/// The highlight, fade and default states are empty overrides, so this visualizer shows no
		/// visual change between them.
		/// </summary>
		public override void SetHighlightedVisualizerActive() {}
		public override void SetFadedVisualizerActive() { }
		public override void SetDefaultVisualizerActive() { }

		public override void ClearParts()
		{
			foreach (var line in _activeParts)
				VisualizerFactory.ReturnLineObject(line);

			_activeParts.Clear();
		}
    }
}
