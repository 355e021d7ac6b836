/*
 * Holds one label's display settings (enabled flag, zoom range, size, pivot alignment and offset)
 * in watchable fields, and passes any field change on through OnChanged. Changes to the enabled
 * flag are also raised on a static event that every instance shares. Font size and pivot come from
 * static lookup tables keyed by size and alignment. ChangeTo copies another settings object and
 * raises OnChanged one extra time when a field changed after scene initialization finished.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Core.Watchables;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    public class LabelSettings : ILabelSettings
    {
        public Action OnChanged { get; set; }

        /// <summary>
        /// Static, so one subscriber hears enabled-flag changes from every instance.
        /// </summary>
        public static Action OnAnyLabelSettingsActiveChanged;

        private readonly BoolWatchable _wIsEnabled = new BoolWatchable();
        private readonly SWatchable<FloatRange> _wZoomRange = new SWatchable<FloatRange>();
        private readonly SWatchable<Size> _wSize = new SWatchable<Size>();
        private readonly SWatchable<CornerAlignment> _wPivotAlignment = new SWatchable<CornerAlignment>();
        private readonly SWatchable<Vector2> _wOffset = new SWatchable<Vector2>();

        public bool IsEnabled
        {
            get => _wIsEnabled;
            set => _wIsEnabled.Value = value;
        }

        public FloatRange ZoomRange
        {
            get => _wZoomRange;
            set => _wZoomRange.Value = value;
        }

        public Size Size
        {
            get => _wSize;
            set => _wSize.Value = value;
        }

        public CornerAlignment PivotAlignment
        {
            get => _wPivotAlignment;
            set => _wPivotAlignment.Value = value;
        }

        public Vector2 Offset
        {
            get => _wOffset;
            set => _wOffset.Value = value;
        }

        /// <summary>
        /// Dictionary lookups, so a Size or CornerAlignment missing from the tables throws
        /// KeyNotFoundException.
        /// </summary>
        public float FontSize => FontSizes[Size];
        public Vector2 Pivot => Pivots[PivotAlignment];

        public LabelSettings() : this(Size.Medium, DefaultMapLayerSettings.FullZoomRange)
        {
        }

        /// <summary>
        /// Enabled, centered pivot (None) and no offset; Vector3.zero converts implicitly to
        /// Vector2.
        /// </summary>
        public LabelSettings(Size size, FloatRange zoomRange) : this(true, zoomRange, size, CornerAlignment.None,
            Vector3.zero)
        {
        }

        public LabelSettings(Size size, CornerAlignment pivotAlignment, Vector2 offset)
            : this(true, DefaultMapLayerSettings.FullZoomRange, size, pivotAlignment, offset)
        {
        }

        public LabelSettings(bool enabled, FloatRange zoomRange, Size size, CornerAlignment pivotAlignment,
            Vector2 offset)
        {
            IsEnabled = enabled;
            ZoomRange = zoomRange;
            Size = size;
            PivotAlignment = pivotAlignment;
            Offset = offset;

            // Subscriptions are added after the initial assignments, so construction itself raises
            // no OnChanged.
            foreach (var watchable in new IWatchable[]
            {
                _wIsEnabled, _wZoomRange, _wSize, _wPivotAlignment, _wOffset
            })
            {
                watchable.OnValueChanged += () => OnChanged?.Invoke();
            }

            _wIsEnabled.OnValueChanged += () => OnAnyLabelSettingsActiveChanged?.Invoke();
        }

        public void ChangeTo(ILabelSettings settings)
        {
            var newChanges = false;
            // A temporary handler that sets newChanges when any field raises a change during the
            // copy below; it is removed again at the end.
            Action noChange = () => newChanges = true;
            OnChanged += noChange;

            IsEnabled = settings.IsEnabled;
            ZoomRange = settings.ZoomRange;
            Size = settings.Size;
            PivotAlignment = settings.PivotAlignment;
            Offset = settings.Offset;

            // Before scene initialization finishes, no extra notification is raised, though the
            // per-field OnChanged calls have already run.
            if (newChanges && SceneInitBase.InitializationFinished)
            {
                OnChanged?.Invoke();
            }

            OnChanged -= noChange;
        }

        public void ApplyDataTypeStandards(DataType dataType)
        {
            // Only pivot alignment and offset come from the data type's preset, and the enabled
            // flag, zoom range and size keep their values.
            var preset = Singleton<LayerManager>.Instance.DefaultLayerSettings.GetSettings(dataType)
                .LabelSettings;
            PivotAlignment = preset.PivotAlignment;
            Offset = preset.Offset;
        }

        public static Dictionary<Size, float> FontSizes => _fontSizes ??= new Dictionary<Size, float>
        {
            {Size.Small, 8},
            {Size.Medium, 10},
            {Size.Large, 12},
        };

        /// <summary>
        /// Each alignment maps to the opposite edge or corner, with y upward: Top gives (0.5, 0),
        /// the bottom centre, and TopLeft gives (1, 0), the bottom right; None is the centre.
        /// </summary>
        public static Dictionary<CornerAlignment, Vector2> Pivots => _pivots ??= new Dictionary<CornerAlignment, Vector2>
        {
            {CornerAlignment.None, Vector2.one * .5f},
            {CornerAlignment.Top, new Vector2(.5f, 0)},
            {CornerAlignment.Left, new Vector2(1, .5f)},
            {CornerAlignment.Right, new Vector2(0, .5f)},
            {CornerAlignment.Bottom, new Vector2(.5f, 1)},
            {CornerAlignment.TopLeft, Vector2.right},
            {CornerAlignment.TopRight, Vector2.zero},
            {CornerAlignment.BottomLeft, Vector2.one},
            {CornerAlignment.BottomRight, Vector2.up},
        };

        private static Dictionary<Size, float> _fontSizes;
        private static Dictionary<CornerAlignment, Vector2> _pivots;
    }
}
