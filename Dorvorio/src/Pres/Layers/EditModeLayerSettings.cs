/*
 * Holds editable layer display settings that raise change events, and plain snapshots of them.
 * EditableMainLayerSettings keeps each value in a watchable and owns a list of
 * EditableSubLayerSettings. Every watchable change is forwarded to the instance's OnChanged and to
 * a static event shared by all instances, and sub-layer changes reach their parent through
 * TriggerChanged. ChangeTo copies values in from any settings interface, and GetState turns an
 * editable sub-layer back into a plain SubLayerSettings. LayerStates and LayerStatesDto carry
 * saved states and summarize them, and small structs describe which style controls a geometry kind
 * offers and wrap string identifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using Size = Dorvorio.Core.Util.Size;

namespace Dorvorio.Pres.Layers
{
    /// <summary>
    /// Editable form of a main layer. The properties read the public watchables below through the
    /// watchable types' conversion to their value, and write through Value, which is what raises
    /// the change events.
    /// </summary>
    public class EditableMainLayerSettings : IMainLayerSettings
    {
        /// <summary>
        /// Static, so a handler added here fires for a change on any main layer instance, not only
        /// one.
        /// </summary>
        public static Action OnAnyChanged;
        public Action OnChanged { get; set; }
        public string ContentType => "Layer";
        public Guid ContentId { get; }

        public bool IsEnabled
        {
            get => WatchableIsEnabled;
            set => WatchableIsEnabled.Value = value;
        }

        public string LayerName
        {
            get => WatchableName;
            set => WatchableName.Value = value;
        }

        public int OrderIndex
        {
            get => WatchableOrderIndex;
            set => WatchableOrderIndex.Value = value;
        }

        public Guid LayerAbove
        {
            get => WatchableLayerAbove;
            set => WatchableLayerAbove.Value = value;
        }

        public Guid LayerBelow
        {
            get => WatchableLayerBelow;
            set => WatchableLayerBelow.Value = value;
        }

        /// <summary>
        /// Returns the live list object itself, typed as the interface.
        /// </summary>
        public IEnumerable<ISubLayerSettings> SubLayers => WatchableSubLayers;

        /// <summary>
        /// Returns the sub-layer with this id, or creates one when it is absent. The fallback is
        /// the default settings for the data type from the layer manager, copied into a new
        /// editable object unless it is already editable.
        /// </summary>
        public EditableSubLayerSettings EnsureSubLayerSetting(Guid layerId, DataType dataType)
        {
            var existingState = WatchableSubLayers.FirstOrDefault(s => s.ContentId.Equals(layerId));
            var sublayerSettings = (ISubLayerSettings) existingState ??
                                   Singleton<LayerManager>.Instance.DefaultLayerSettings.GetSettings(dataType);
            var settings = sublayerSettings as EditableSubLayerSettings ?? new EditableSubLayerSettings(sublayerSettings.ContentId, sublayerSettings.DataType).ChangeTo(sublayerSettings);
            // Overwritten so the result always carries the requested id and type, even when it was
            // built from defaults.
            settings.ContentId = layerId;
            settings.DataType = dataType;
            // Only a newly created entry is added and wired to TriggerChanged; an existing one is
            // returned without another subscription.
            if (existingState == null)
            {
                WatchableSubLayers.Add(settings);
                settings.OnChanged += TriggerChanged;
            }
            return settings;
        }

        public bool IsExpanded
        {
            get => WatchableIsExpanded;
            set => WatchableIsExpanded.Value = value;
        }
        /// <summary>
        /// Plain auto-property with no watchable, so changing it raises no event.
        /// </summary>
        public bool IsEditable { get; set; } = false;
        
        
        public readonly BoolWatchable WatchableIsEnabled = new();
        public readonly Watchable<string> WatchableName = new("");
        public readonly IntWatchable WatchableOrderIndex = new();
        public readonly SWatchable<Guid> WatchableLayerAbove = new();
        public readonly SWatchable<Guid> WatchableLayerBelow = new();
        /// <summary>
        /// Its own change event is forwarded just like the scalar watchables, alongside the
        /// per-sub-layer subscriptions.
        /// </summary>
        public readonly WatchableList<EditableSubLayerSettings> WatchableSubLayers = new();
        public readonly BoolWatchable WatchableIsExpanded = new();

        public EditableMainLayerSettings(Guid id)
        {
            ContentId = id;

            // Add watchers
            var all = new IWatchable[]
            {
                WatchableIsEnabled,
                WatchableName,
                WatchableOrderIndex,
                WatchableLayerAbove,
                WatchableLayerBelow,
                WatchableIsExpanded,
                WatchableSubLayers
            };

            // Each watchable, including the sub-layer list, gets two handlers: one for this
            // instance's OnChanged and one for the static OnAnyChanged. The lambdas read OnChanged
            // when invoked, so handlers added to OnChanged later are still reached.
            foreach (var watchable in all)
            {
                watchable.OnValueChanged += () => OnChanged?.Invoke();
                watchable.OnValueChanged += () => OnAnyChanged?.Invoke();
            }
        }

        /// <summary>
        /// Copies values from another main layer into this one and returns this for chaining.
        /// ContentId is not copied. Sub-layers are matched by ContentId and updated in place, and
        /// unmatched ones are added. Sub-layers present here but absent from the source are kept.
        /// </summary>
        public EditableMainLayerSettings ChangeTo(IMainLayerSettings settings)
        {
            var newChanges = false;
            // setChanges is attached to OnChanged only while the values are set, so it records
            // whether any watchable reported a change during the copy. It is detached before the
            // final invoke, so it never fires for later edits.
            Action setChanges = () => { newChanges = true; };
            OnChanged += setChanges;
            WatchableName.Set(settings.LayerName);
            WatchableIsEnabled.Set(settings.IsEnabled);
            WatchableIsExpanded.Set(settings.IsExpanded);
            WatchableOrderIndex.Set(settings.OrderIndex);
            WatchableLayerAbove.Set(settings.LayerAbove);
            WatchableLayerBelow.Set(settings.LayerBelow);
            foreach (var ls in settings.SubLayers)
            {
                var existingState = WatchableSubLayers.FirstOrDefault(s => s.ContentId == ls.ContentId);
                if (existingState == null)
                {
                    // An editable source sub-layer is added as the same object; any other kind is
                    // copied into a new editable instance.
                    var newSetting = ls as EditableSubLayerSettings ?? new EditableSubLayerSettings(ls.ContentId, ls.DataType).ChangeTo(ls);
                    WatchableSubLayers.Add(newSetting);
                    newSetting.OnChanged += () => OnChanged?.Invoke();
                }
                else
                    existingState.ChangeTo(ls);
            }

            OnChanged -= setChanges;

            // Since we delegate new to OnChanged to only one event per change to a subsetting,
            // We still need to push one if we set new values here.
            if (newChanges)
                OnChanged?.Invoke();

            return this;
        }

        /// <summary>
        /// Used as a method group so the same delegate can later be removed with -=, as
        /// MoveSettings does.
        /// </summary>
        internal void TriggerChanged()
        {
            OnChanged?.Invoke();
        }

        /// <summary>
        /// Moves a sub-layer between parents and rewires its change notification. The same parent
        /// returns early, leaving the list and subscription unchanged. The old handler is detached
        /// only if removal succeeded, while the layer is always added to the target and subscribed,
        /// even if it was not in the source list.
        /// </summary>
        public static void MoveSettings(EditableSubLayerSettings layer, EditableMainLayerSettings fromParent, EditableMainLayerSettings toParent)
        {
            if (fromParent == toParent) return;
            if (fromParent.WatchableSubLayers.Remove(layer))
                layer.OnChanged -= fromParent.TriggerChanged;
            toParent.WatchableSubLayers.Add(layer);
            layer.OnChanged += toParent.TriggerChanged;
        }
    }

    /// <summary>
    /// Editable form of one sub-layer's style values. As with the main layer, each property is
    /// backed by a watchable whose changes raise this instance's OnChanged.
    /// </summary>
    public class EditableSubLayerSettings : ISubLayerSettings
    {
        /// <summary>
        /// Static and raised only by UseClusters changes, so any sub-layer toggling clustering
        /// notifies every listener.
        /// </summary>
        public static Action OnAnyClusterChange;
        public Action OnChanged { get; set; }
        /// <summary>
        /// Plain settable properties without watchables. EnsureSubLayerSetting overwrites them, and
        /// ChangeTo does not copy them.
        /// </summary>
        public Guid ContentId { get; set; }
        public DataType DataType { get; set; }

        public string Name
        {
            get => WatchableName;
            set => WatchableName.Value = value;
        }

        public int OrderIndex
        {
            get => WatchableOrderIndex;
            set => WatchableOrderIndex.Value = value;
        }

        public bool IsEnabled
        {
            get => WatchableIsEnabled;
            set => WatchableIsEnabled.Value = value;
        }

        public FloatRange ZoomRange
        {
            get => WatchableZoomRange;
            set => WatchableZoomRange.Value = value;
        }

        public bool TintEnabled
        {
            get => WatchableTintEnabled;
            set => WatchableTintEnabled.Value = value;
        }

        public float Opacity
        {
            get => WatchableOpacity;
            set => WatchableOpacity.Value = value;
        }

        public float Saturation
        {
            get => WatchableSaturation;
            set => WatchableSaturation.Value = value;
        }

        public bool UseGradient
        {
            get => WatchableUseGradient;
            set => WatchableUseGradient.Value = value;
        }

        public bool UseClusters
        {
            get => WatchableUseClusters;
            set => WatchableUseClusters.Value = value;
        }
        
        /// <summary>
        /// Unlike the other properties, reads Value explicitly instead of relying on a conversion.
        /// </summary>
        public Size PointSize
        {
            get => WatchablePointSize.Value;
            set => WatchablePointSize.Value = value;
        }
        
        public float PointSizeFloat
        {
            get => WatchablePointSizeFloat.Value;
            set => WatchablePointSizeFloat.Value = value;
        }

        public PolygonRenderType PolygonRenderType
        {
            get => WatchablePolygonRenderType;
            set => WatchablePolygonRenderType.Value = value;
        }

        public float LineThickness
        {
            get => WatchableLineThickness;
            set => WatchableLineThickness.Value = value;
        }

        public ParamValue ActiveColorAttribute
        {
            get => WatchableColorAttribute;
            set => WatchableColorAttribute.Value = value;
        }
        
        private ILabelSettings _labelSettings;
        public ILabelSettings LabelSettings
        {
            get => _labelSettings;
            set
            {
                // Interface operands compare by reference, so assigning an equal but different
                // object still counts as a change and raises OnChanged.
                if (_labelSettings == value) return;
                _labelSettings = value;
                OnChanged?.Invoke();
            }
        }

        /// <summary>
        /// Builds a fresh array on each access. It lists all fourteen watchables and is used both
        /// to subscribe and to clear them, so a watchable left out here would not raise OnChanged.
        /// </summary>
        private IEnumerable<IWatchable> AllEvents => new IWatchable[]
                                          {
                                              WatchableName,
                                              WatchableOrderIndex,
                                              WatchableIsEnabled,
                                              WatchableZoomRange,
                                              WatchablePolygonRenderType,
                                              WatchableLineThickness,
                                              WatchableOpacity,
                                              WatchableTintEnabled,
                                              WatchableSaturation,
                                              WatchableUseGradient,
                                              WatchableUseClusters,
                                              WatchablePointSize,
                                              WatchablePointSizeFloat,
                                              WatchableColorAttribute
                                          };

        public readonly Watchable<string> WatchableName = new("");
        public readonly IntWatchable WatchableOrderIndex = new();
        public readonly BoolWatchable WatchableIsEnabled = new();
        public readonly SWatchable<FloatRange> WatchableZoomRange = new();
        public readonly BoolWatchable WatchableTintEnabled = new(false);
        public readonly FloatWatchable WatchableOpacity = new();
        public readonly FloatWatchable WatchableSaturation = new();
        public readonly BoolWatchable WatchableUseGradient = new();
        public readonly BoolWatchable WatchableUseClusters = new();
        public readonly SWatchable<Size> WatchablePointSize = new();
        public readonly FloatWatchable WatchablePointSizeFloat = new();
        public readonly SWatchable<PolygonRenderType> WatchablePolygonRenderType = new();
        public readonly FloatWatchable WatchableLineThickness = new();
        public readonly SWatchable<ParamValue> WatchableColorAttribute = new();

        public EditableSubLayerSettings(Guid id, DataType dataType)
        {
            ContentId = id;
            DataType = dataType;

            // Created before SubscribeBaseEvents, which attaches to _labelSettings.
            _labelSettings = new LabelSettings();
            SubscribeBaseEvents();
        }

        /// <summary>
        /// Sends label and watchable changes to OnChanged, read at invoke time. UseClusters ends up
        /// with two handlers, the second one feeding the static cluster event.
        /// </summary>
        private void SubscribeBaseEvents()
        {
            _labelSettings.OnChanged += () => OnChanged?.Invoke();
            foreach (var w in AllEvents)
                w.OnValueChanged += () => OnChanged?.Invoke();
            WatchableUseClusters.OnValueChanged += () => OnAnyClusterChange?.Invoke();
        }

        /// <summary>
        /// Copies every style value and the label settings from the source; ContentId and DataType
        /// stay as they are.
        /// </summary>
        public EditableSubLayerSettings ChangeTo(ISubLayerSettings settings)
        {
            var newChanges = false;
            // Records whether any forwarded change happened during the copy; it is detached before
            // the final invoke.
            Action setChanges = () => { newChanges = true; };
            OnChanged += setChanges;
            WatchableName.Set(settings.Name);
            WatchableOrderIndex.Set(settings.OrderIndex);
            WatchableIsEnabled.Set(settings.IsEnabled);
            WatchableZoomRange.Set(settings.ZoomRange);
            WatchableTintEnabled.Set(settings.TintEnabled);
            WatchableOpacity.Set(settings.Opacity);
            WatchableSaturation.Set(settings.Saturation);
            WatchableUseGradient.Set(settings.UseGradient);
            WatchableUseClusters.Set(settings.UseClusters);
            WatchablePointSize.Set(settings.PointSize);
            WatchablePointSizeFloat.Set(settings.PointSizeFloat);
            WatchablePolygonRenderType.Set(settings.PolygonRenderType);
            WatchableLineThickness.Set(settings.LineThickness);
            WatchableColorAttribute.Set(settings.ActiveColorAttribute);
            // Copies into the existing label object through its ChangeTo instead of replacing it,
            // so the subscription made in the constructor still applies.
            LabelSettings.ChangeTo(settings.LabelSettings);
            OnChanged -= setChanges;

            // Since we delegate new to OnChanged to only one event per change to a subsetting,
            // We still need to push one if we set new values here.
            if (newChanges)
                OnChanged?.Invoke();

            return this;
        }

        /// <summary>
        /// Snapshot as a plain SubLayerSettings. Scalar values are copied, but LabelSettings is
        /// passed as the same object reference, so later label edits show through the snapshot. The
        /// initializer sets the values the constructor has no parameters for.
        /// </summary>
        public ISubLayerSettings GetState()
        {
            return new SubLayerSettings(
                                        ContentId, 
                                        DataType,
                                        Name,
                                        OrderIndex,
                                        IsEnabled,
                                        UseClusters,
                                        PointSize,
                                        PointSizeFloat,
                                        LabelSettings, 
                                        ZoomRange, 
                                        Opacity, 
                                        Saturation, 
                                        UseGradient,
                                        ActiveColorAttribute)
            {
                PointSizeFloat = PointSizeFloat,
                PolygonRenderType = PolygonRenderType,
                LineThickness = LineThickness,
                TintEnabled = TintEnabled
            };
        }

        /// <summary>
        /// Drops every listener from the label settings and the watchables, including outside
        /// subscribers, then calls SubscribeBaseEvents so the instance still forwards changes to
        /// OnChanged and to the cluster event. Handlers attached directly to OnChanged are
        /// untouched, because that delegate is not cleared.
        /// </summary>
        public void RemoveAllListeners()
        {
            _labelSettings.OnChanged = null;
            foreach (var w in AllEvents)
                w.RemoveAllListeners();
            WatchableUseClusters.RemoveAllListeners();
            SubscribeBaseEvents();
        }
    }

    /// <summary>
    /// Plain data holder used as a snapshot, with no change notification.
    /// </summary>
    public class SubLayerSettings : ISubLayerSettings
    {
        public Guid ContentId { get; set; }
        public DataType DataType { get; set; }
        public string Name { get; set; }
        public int OrderIndex { get; set; }
        public bool IsEnabled { get; set; }
        public FloatRange ZoomRange { get; set; }
        public bool TintEnabled { get; set; }
        public float Opacity { get; set; }
        public float Saturation { get; set; }
        public bool UseGradient { get; set; }
        public bool UseClusters { get; set; }
        public Size PointSize { get; set; }
        
        public float PointSizeFloat { get; set; }
        
        public PolygonRenderType PolygonRenderType { get; set; }
        public float LineThickness { get; set; }
        public ParamValue ActiveColorAttribute { get; set; }

        /// <summary>
        /// No constructor sets ColorAttribute; it is only assigned from outside.
        /// </summary>
        public string ColorAttribute { get; set; }
        public ILabelSettings LabelSettings { get; set; }

        /// <summary>
        /// Leaves every property at its default.
        /// </summary>
        public SubLayerSettings() { }

        /// <summary>
        /// Chains to the full constructor, then sets the three values it has no parameters for. The
        /// LabelSettings reference is shared with the source.
        /// </summary>
        public SubLayerSettings(ISubLayerSettings copy)
            : this(copy.ContentId, copy.DataType, copy.Name, copy.OrderIndex, copy.IsEnabled, copy.UseClusters, copy.PointSize, copy.PointSizeFloat, copy.LabelSettings, copy.ZoomRange, copy.Opacity, copy.Saturation,
                   copy.UseGradient, copy.ActiveColorAttribute)
        {
            PolygonRenderType = copy.PolygonRenderType;
            LineThickness = copy.LineThickness;
            TintEnabled = copy.TintEnabled;
        }

        public SubLayerSettings(Guid id,
                                DataType dataType,
                                string name, 
                                int orderIndex, 
                                bool isEnabled, 
                                bool useClusters,
                                Size pointSize,
                                float pointSizeFloat,
                                ILabelSettings labelSettings,
                                FloatRange zoomRange,
                                float opacity,
                                float saturation,
                                bool useGradient,
                                ParamValue attribute)
        {
            ContentId = id;
            DataType = dataType;
            Name = name;
            OrderIndex = orderIndex;
            IsEnabled = isEnabled;
            UseClusters = useClusters;
            PointSize = pointSize;
            PointSizeFloat = pointSizeFloat;
            ZoomRange = zoomRange;
            Opacity = opacity;
            Saturation = saturation;
            UseGradient = useGradient;
            ActiveColorAttribute = attribute;
            LabelSettings = labelSettings;
        }
    }

    /// <summary>
    /// Which tint controls are offered. Any is true when at least one is allowed; for example,
    /// (false, true, false) gives Any true.
    /// </summary>
    public struct AttributeTintSettings
    {
        public bool AllowOpacity { get; }
        public bool AllowSaturation { get; }
        public bool AllowGradient { get; }
        public bool Any => AllowOpacity || AllowSaturation || AllowGradient;

        /// <summary>
        /// Each read creates a new value.
        /// </summary>
        public static AttributeTintSettings All => new(true, true, true);
        public static AttributeTintSettings None => new(false, false, false);

        public AttributeTintSettings(bool allowOpacity, bool allowSaturation, bool allowGradient)
        {
            AllowOpacity = allowOpacity;
            AllowSaturation = allowSaturation;
            AllowGradient = allowGradient;
        }
    }

    /// <summary>
    /// Describes which controls a geometry kind exposes.
    /// </summary>
    public struct LayerSettingsModel
    {
        public bool HasGraphics;
        public bool HasPoints;
        public bool HasLines;
        public bool HasPolygons;
        public bool HasAttributes;
        public AttributeTintSettings Tint;

        /// <summary>
        /// Equal to the default struct, with every flag false and no tint allowed.
        /// </summary>
        public static LayerSettingsModel None => new() { HasGraphics = false };

        public static LayerSettingsModel Point =>
            new()
            {
                HasGraphics = true, 
                HasPoints = true, 
                HasAttributes = true, 
                Tint = AttributeTintSettings.All
            };
        
        /// <summary>
        /// Lines allow opacity and saturation tinting but no gradient.
        /// </summary>
        public static LayerSettingsModel Line =>
            new()
            {
                HasGraphics = true,
                HasLines = true, 
                HasAttributes = true, 
                Tint = new AttributeTintSettings(true, true, false)
            };
        
        public static LayerSettingsModel Polygon =>
            new()
            {
                HasGraphics = true,
                HasPolygons = true, 
                HasAttributes = true, 
                Tint = AttributeTintSettings.All
            };
    }
    
    /// <summary>
    /// Value-type wrapper around a string, where equality is an ordinal comparison of that string.
    /// None and default(Id) both hold null and compare equal.
    /// </summary>
    public struct Id : IEquatable<Id>
    {
        public static readonly Id None = new(null);
        private readonly string _value;
        public Id(string value) => _value = value;
        public bool Equals(Id other) => string.Equals(_value, other._value);

        public override bool Equals(object obj)
        {
            // A boxed Id compares by value; any other type is never equal.
            return obj is Id && Equals((Id)obj);
        }

        public override int GetHashCode()
        {
            // Returning 0 for null keeps hashing consistent with Equals, since every null-valued
            // Id is equal.
            return _value == null ? 0 : _value.GetHashCode();
        }

        public static bool operator ==(Id a, Id b) => a.Equals(b);
        public static bool operator !=(Id a, Id b) => !(a == b);

        public override string ToString()
        {
            // Returns null for None.
            return _value;
        }
    }

    /// <summary>
    /// Saved layer state in one of two forms: the per-main-layer array, or the older dictionary
    /// keyed by sub-layer id.
    /// </summary>
    public class LayerStates
    {
        public Dictionary<Guid, ISubLayerSettings> OldSettings;
        public MainLayerSettings[] LayerSettings;

        /// <summary>
        /// The old form counts only when the new array is null, so a state holding both is treated
        /// as the new form.
        /// </summary>
        public bool HasOldSettings => LayerSettings == null && OldSettings != null;
        public bool HasSettings => LayerSettings.HasContent() || HasOldSettings;

        public string ShortSummary()
        {
            int GetSubLayerActiveCount()
            {
                if (HasOldSettings)
                    return OldSettings.Values.Count(s => s.IsEnabled);
                // In the new form, a sub-layer counts only when both it and its main layer are
                // enabled. Two enabled main layers with 2 and 1 enabled sub-layers, plus a
                // disabled main layer, give 3.
                if (LayerSettings.HasContent())
                    return LayerSettings.Where(mainLayerSettings => mainLayerSettings.IsEnabled).Sum(mainLayerSettings => mainLayerSettings.SubLayerSettings.Count(s => s.IsEnabled));
                return 0;
            }

            var count = GetSubLayerActiveCount();
            // Singular only for exactly 1: 1 gives "1 layer is on", 3 gives "3 layers are on", and
            // 0 uses the fixed text.
            var s = count > 1 ? "layers are" : "layer is";
            return count == 0 ? "No layers are on" : $"{count} {s} on";
        }
    }
    
    /// <summary>
    /// Serializable form that holds only the new-form array. OldSettings is not carried, so a round
    /// trip keeps just LayerSettings.
    /// </summary>
    public class LayerStatesDto
    {
        public MainLayerSettingsJson[] LayerSettings;

        public LayerStatesDto(LayerStates state)
        {
            // A null state leaves the array null.
            if (state == null) return;
            LayerSettings = state.LayerSettings?.Select(s => new MainLayerSettingsJson(s)).ToArray();
        }

        public LayerStates ToObject()
        {
            var state = new LayerStates();
            // A null array stays null. The as cast gives a null entry for any ToNiceObject result
            // that is not a MainLayerSettings.
            state.LayerSettings = LayerSettings?.Select(s => s.ToNiceObject() as MainLayerSettings).ToArray();
            return state;
        }
    }
}
