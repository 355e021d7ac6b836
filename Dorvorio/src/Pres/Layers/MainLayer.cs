/*
 * Base for a top-level layer that groups child sub layers and keeps two watchable flags:
 * HasDrawData, and IsOverrideInactive, which a subclass computes in GetIsOverrideInactive. The
 * constructor copies the name into the settings and forwards renames of editable settings to
 * LayerManager. It re-evaluates IsOverrideInactive on any content state change or HasDrawData
 * change, then registers the layer with LayerManager. Subclasses attach and detach children
 * through RegisterAddedLayer and UnRegisterAddedLayer, and DeleteLayer deletes every child before
 * raising OnDeleting and calling Dispose.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Pres.Layers
{
    public abstract class MainLayer : IDisposable
    {
        public abstract LayerType Type { get; }
        public Guid Id { get; }
        public string Name { get; }
        /// <summary>
        /// Uses the data source's icon when the content has a data source with an icon, otherwise a
        /// sprite looked up from Name.
        /// </summary>
        public Sprite Icon => Content.GetDataSource()?.Icon ?? Name.TryGetSprite();

        public readonly BoolWatchable HasDrawData = new();
        /// <summary>
        /// Starts true, so the layer counts as inactive until a refresh stores the computed value.
        /// </summary>
        public readonly BoolWatchable IsOverrideInactive = new(initialValue: true);

        #region Events
        public Action OnLayerHasDrawingDataChanged;
        public Action OnDeleting;

        private void LayerHasDrawingDataChanged() => OnLayerHasDrawingDataChanged?.Invoke();
        #endregion
        public IContent Content { get; }
        public EditableMainLayerSettings Settings { get; }
        public bool HasChildren => ChildLayers.HasContent;

        public readonly WatchableList<SubLayer> ChildLayers = new();
        protected abstract bool GetIsOverrideInactive();

        protected MainLayer(Guid layerId, string name, EditableMainLayerSettings settings, IContent content)
        {
            Id = layerId;
            Name = name;

            Content = content;
            Settings = settings;

            settings.LayerName = name;
            if (settings.IsEditable)
            {
                Settings.WatchableName.OnChanged += (newName => Singleton<LayerManager>.Instance.RenameRootObject(this, newName));
            }

            content.State.OnAnyChange += _ => RefreshIsOverrideInactive();
            HasDrawData.OnValueChanged += RefreshIsOverrideInactive;

            // Registration runs inside the base constructor, before any subclass constructor body,
            // so LayerManager sees the layer while ChildLayers is still empty.
            Singleton<LayerManager>.Instance.RegisterLayer(this);
        }

        protected void RegisterAddedLayer(SubLayer layer)
        {
            // A change to the child's override flag re-evaluates this layer's flag, and a change
            // to its draw data is passed on through OnLayerHasDrawingDataChanged.
            layer.IsOverrideInactive.OnValueChanged += RefreshIsOverrideInactive;
            layer.HasDrawData.OnValueChanged += LayerHasDrawingDataChanged;

            ChildLayers.Add(layer);
        }

        protected void UnRegisterAddedLayer(SubLayer layer)
        {
            layer.IsOverrideInactive.OnValueChanged -= RefreshIsOverrideInactive;
            layer.HasDrawData.OnValueChanged -= LayerHasDrawingDataChanged;

            ChildLayers.Remove(layer);
        }

        protected void RefreshIsOverrideInactive() => IsOverrideInactive.Value = GetIsOverrideInactive();

        public bool IsDeleting { get; private set; }
        public void DeleteLayer()
        {
            IsDeleting = true;

            foreach (var child in ChildLayers)
            {
                child.DeleteLayer();
            }

            OnDeleting?.Invoke();

            Dispose();
        }

        public void Dispose()
        {
        }

        public override string ToString() => Name;
    }
}
