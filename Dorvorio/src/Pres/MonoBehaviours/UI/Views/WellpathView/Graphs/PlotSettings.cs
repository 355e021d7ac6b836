/*
 * Plot display settings for well-path graphs, in two forms. One is a watchable object whose three
 * values (plot type, alignment, scale) raise a shared change event. The other is a plain DTO with
 * value equality. Apply and GetCurrentState convert between the two. The file also holds an
 * alignment flip helper, a scale model that picks a plot's starting range from a locked range or
 * its unit, and a struct pairing two points.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs {
    
    public class PlotSettings {
        public readonly SWatchable<GraphPlotType> GraphPlotType = new SWatchable<GraphPlotType>(Graphs.GraphPlotType.Bar);
        public readonly SWatchable<GraphAlignment> Alignment = new SWatchable<GraphAlignment>(GraphAlignment.Left);
        public readonly SWatchable<GraphScaleType> Scale = new SWatchable<GraphScaleType>(GraphScaleType.Linear);

        /// <summary>
        /// Each watchable forwards its own change here, so one Apply that alters several fields can
        /// raise this several times.
        /// </summary>
        public Action OnAnyChange;
        
        public PlotSettings() {
            GraphPlotType.OnValueChanged += () => OnAnyChange?.Invoke();
            Alignment.OnValueChanged += () => OnAnyChange?.Invoke();
            Scale.OnValueChanged += () => OnAnyChange?.Invoke();
        }

        public void Apply(PlotSettingsDto settings) {
            // A null DTO leaves the current values untouched.
            if (settings == null) return;
            
            GraphPlotType.Value = settings.GraphPlotType;
            Alignment.Value = settings.Alignment;
            Scale.Value = settings.Scale;
        }

        public PlotSettingsDto GetCurrentState() {
            return new PlotSettingsDto() {
                Alignment = Alignment.Value,
                GraphPlotType = GraphPlotType.Value,
                Scale = Scale.Value
            };
        }
    }

    public class PlotSettingsDto : IEquatable<PlotSettingsDto> {
        public GraphPlotType GraphPlotType;
        public GraphAlignment Alignment;
        public GraphScaleType Scale;
        
        /// <summary>
        /// A new instance on each access, so callers can modify it freely. Its values match the
        /// watchable defaults above.
        /// </summary>
        public static PlotSettingsDto Default => new PlotSettingsDto {
            Alignment =  GraphAlignment.Left,
            GraphPlotType = Graphs.GraphPlotType.Bar,
            Scale = GraphScaleType.Linear
        };
        
        public bool Equals(PlotSettingsDto other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return GraphPlotType == other.GraphPlotType && Alignment == other.Alignment && Scale == other.Scale;
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // The exact type must match, so a subclass instance never equals a base instance.
            if (obj.GetType() != this.GetType()) {
                return false;
            }

            return Equals((PlotSettingsDto)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Fields are folded in with multiply-by-397 and XOR. For underlying values 1, 0
                // and 1: 1, then 397, then 157609 XOR 1 = 157608.
                var hashCode = (int)GraphPlotType;
                hashCode = (hashCode * 397) ^ (int)Alignment;
                hashCode = (hashCode * 397) ^ (int)Scale;
                return hashCode;
            }
        }
    }

    public static class GraphEnumExtensions {
        
        public static GraphAlignment Opposite(this GraphAlignment align) {
            // Only Left and Right have an opposite; any other value throws.
            switch (align) {
                case GraphAlignment.Right:
                    return GraphAlignment.Left;
                case GraphAlignment.Left:
                    return GraphAlignment.Right;
                default:
                    throw new ArgumentOutOfRangeException(nameof(align), align, null);
            }
        }
    }

    public class ScaleDataModel {
        public UnitType Unit;
        public FloatRange? LockedScale;

        /// <summary>
        /// A locked range equal to FloatRange.Zero counts as no lock.
        /// </summary>
        public bool HasLockedScale => LockedScale.HasValue && LockedScale.Value != FloatRange.Zero;
        
        public ScaleDataModel(UnitType unit, FloatRange? lockedScale = null) {
            Unit = unit;
            LockedScale = lockedScale;
        }
        
        public FloatRange GetInitialScale() {
            if (HasLockedScale) return LockedScale.Value;
            
            // Without a lock, FloatRange.One is scaled by the unit's maximum when PlotUtility
            // reports one, otherwise by 10.
            return PlotUtility.HasMaxValue(Unit) ? FloatRange.One * PlotUtility.UnitMaxValue(Unit) : FloatRange.One * 10f;
        }
    }
    
    struct CrossoverPt {
        public Vector2 From;
        public Vector2 To;

        public CrossoverPt(Vector2 from, Vector2 to) {
            From = from;
            To = to;
        }
    }
}
