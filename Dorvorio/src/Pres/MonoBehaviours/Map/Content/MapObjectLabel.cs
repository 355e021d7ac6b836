using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    /// <summary>
    /// The name label of one map object, shown with its layer's label settings. Its visualizer
    /// decides when it is shown; the label re-checks its visibility when its layer's settings
    /// change or MapObjectLabelManager.DirtyAll is called.
    /// </summary>
    public class MapObjectLabel : ObjectLabel
    {
        private bool _subscribed;

        protected override bool AutoHandleUpdates => false;

        public void SetLabel(MapObject mapObject, Vector3 position, ViewType viewType)
        {
            WorldPosition = position;
            SetLabel(mapObject.NameRef, position, null, mapObject.Layer?.Settings.LabelSettings);

            if (_subscribed)
                return;

            _subscribed = true;
            Dorvorio.Pres.Layers.SubLayer.OnAnyLayerSettingChanged += RefreshVisibility;
            MapObjectLabelManager.OnDirtyAll += RefreshVisibility;
            OnDestroying += () => MapObjectLabelManager.OnDirtyAll -= RefreshVisibility;
        }
    }
}
