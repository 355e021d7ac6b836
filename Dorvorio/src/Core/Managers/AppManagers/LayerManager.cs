using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Registry of the map's layers. Every main layer gets an object under the content root and
    /// every sub-layer one under its main layer's; views draw a sub-layer on its object while it is
    /// active. Layers leave the registry when they are deleted.
    /// </summary>
    public class LayerManager : Singleton<LayerManager>
    {
        public readonly DefaultMapLayerSettings DefaultLayerSettings = new DefaultMapLayerSettings();

        /// <summary>
        /// Main layers in the order they were registered.
        /// </summary>
        public readonly WatchableList<MainLayer> OrderedMainLayers = new WatchableList<MainLayer>();
        public readonly Dictionary<MainLayer, Transform> MainLayerTransforms = new Dictionary<MainLayer, Transform>();
        public readonly Dictionary<SubLayer, Transform> SubLayerTransforms = new Dictionary<SubLayer, Transform>();

        private readonly List<SubLayer> _subLayers = new List<SubLayer>();
        public IEnumerable<SubLayer> SubLayers => _subLayers;

        public void RegisterLayer(MainLayer layer)
        {
            var layerObject = new GameObject(layer.Name);
            layerObject.transform.SetParent(ContentManager.Instance.ContentRoot.transform, false);
            MainLayerTransforms[layer] = layerObject.transform;
            OrderedMainLayers.Add(layer);

            layer.OnDeleting += () =>
            {
                OrderedMainLayers.Remove(layer);
                if (MainLayerTransforms.TryGetValue(layer, out var layerTransform) && layerTransform)
                    Object.Destroy(layerTransform.gameObject);
                MainLayerTransforms.Remove(layer);
            };
        }

        /// <summary>
        /// A sub-layer of map objects is drawn in every view each time it turns active; the views
        /// drop its renderer when it turns inactive.
        /// </summary>
        public void RegisterSubLayer(SubLayer layer)
        {
            var layerObject = new GameObject(layer.Name);
            var parent = MainLayerTransforms.TryGetValue(layer.Parent, out var parentTransform)
                ? parentTransform
                : ContentManager.Instance.ContentRoot.transform;
            layerObject.transform.SetParent(parent, false);
            SubLayerTransforms[layer] = layerObject.transform;
            _subLayers.Add(layer);

            if (layer is MapObjectSubLayer mapObjectLayer)
            {
                // While active, the layer's objects are also in their data type's content (which
                // drops the layer when it turns inactive).
                var added = false;
                void Activate()
                {
                    if (!added)
                    {
                        added = true;
                        ContentManager.Instance.MapObjectLayerAdded(mapObjectLayer);
                        layer.OnOverrideInactive += () => added = false;
                    }
                    InitDrawing(layer);
                }

                layer.IsOverrideInactive.OnChanged += inactive =>
                {
                    if (!inactive) Activate();
                };
                // Registration runs inside the sub-layer's base constructor, so its first state is
                // read once the whole layer is built.
                InputHandler.Instance.CallNextFrame(() =>
                {
                    if (!layer.IsDeleting && !layer.IsOverrideInactive) Activate();
                });
            }

            layer.OnDeleting += () =>
            {
                _subLayers.Remove(layer);
                if (SubLayerTransforms.TryGetValue(layer, out var layerTransform) && layerTransform)
                    Object.Destroy(layerTransform.gameObject);
                SubLayerTransforms.Remove(layer);
            };
        }

        private static void InitDrawing(SubLayer layer)
        {
            foreach (var view in ContentManager.Instance.ViewTypes) view.InitDrawing(layer);
        }

        public void RenameRootObject(MainLayer layer, string newName)
        {
            if (MainLayerTransforms.TryGetValue(layer, out var layerTransform) && layerTransform)
                layerTransform.name = newName;
        }

        /// <summary>
        /// Asks before deleting. On confirm the sub-layer's objects are deleted from its data source,
        /// and the layer itself once they are; a layer without a data source is only removed from
        /// the map.
        /// </summary>
        public void DeleteSubLayerWithCancellation(SubLayer layer)
        {
            UiManager.Instance.Canvases.MainCanvas.DeleteWarning.SetWarning(null, () =>
            {
                var dataSource = layer.Parent.Content.GetDataSource();
                var editableSubLayer = dataSource?.SubLayers.FirstOrDefault(s => s.ContentId == layer.ContentId);
                if (editableSubLayer == null)
                {
                    layer.DeleteLayer();
                    return;
                }

                Singleton<DataManager>.Instance.DeleteSubLayerAndObjects(dataSource, editableSubLayer, layer.DeleteLayer);
            }, "Delete", $"Delete the layer {layer.Name} and all its objects?");
        }

        public LayerStates GetActiveLayerSettings() => new LayerStates
        {
            LayerSettings = OrderedMainLayers.Select(l => new MainLayerSettings(l.Settings)).ToArray()
        };

        /// <summary>
        /// Applies stored states to the layers that are loaded; states of other layers are skipped.
        /// Change notifications are held back and sent once at the end.
        /// </summary>
        public IEnumerator SetLayerSettings(LayerStates states)
        {
            if (states == null || !states.HasSettings) yield break;

            SubLayer.SetAnyLayerChangeActionPaused(true);
            if (states.HasOldSettings)
            {
                foreach (var layer in _subLayers.ToArray())
                {
                    if (states.OldSettings.TryGetValue(layer.ContentId, out var settings)) layer.Settings.ChangeTo(settings);
                }
            }
            else
            {
                foreach (var settings in states.LayerSettings.Where(s => s != null))
                {
                    OrderedMainLayers.FirstOrDefault(l => l.Settings.ContentId == settings.ContentId)?.Settings.ChangeTo(settings);
                }
            }
            SubLayer.SetAnyLayerChangeActionPaused(false);

            yield return null;
        }
    }
}
