/*
 * Defines the serializable objects that record how the well view is set up, from drawer and panel
 * flags down to single bar, pie and scatter plots. WellViewPreferences is the root. Its Default
 * builds a fresh object each time and fills it from the Default of FlatOnPreferences,
 * RenderContent and CpiPreferences. CpiPreferences.Default in turn calls CpiItem.Default three
 * times. Fields that no Default assigns keep their type defaults. The three plot models give value
 * equality over a chosen subset of their fields, and fold field hashes together with a multiply by
 * 397 and an XOR.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.MapObjectTaskbar.Wellpath;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets;
using Dorvorio.Pres.Utils;
using UnityEngine;
using ColoringType = Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets.ColoringType;

namespace Dorvorio.Models.ApplicationSettings.WellView
{
    /// <summary>
    /// Serializable well view state. Fields not set in Default keep their type defaults, so
    /// WellboreIdentifiers, Logs and LogDependantWellboreIds start null.
    /// </summary>
    [Serializable]
    public class WellViewPreferences
    {
        //View
        public MapObjectIdentifier[] WellboreIdentifiers { get; set; }

        /// <summary>
        /// Default assigns none of these four flags, so a fresh preferences object starts with
        /// FullViewBuild, SidePanelOpen, HideFilters and HideMinimap all false.
        /// </summary>
        public bool FullViewBuild;
        public bool SidePanelOpen;
        
        public bool HideFilters;
        public bool HideMinimap;

        public FlatOnPreferences FlatOn;

        /// <summary>
        /// Default sets all three drawer flags to true, so every drawer starts open.
        /// </summary>
        public bool ShowContentDrawerOpen;
        public bool CpiDrawerOpen;
        public bool RelativeGraphsDrawerOpen;
        
        /// <summary>
        /// RenderContent is a struct, so Formations, Members and Groups each hold their own copy.
        /// Switching labels off for one of them never changes the other two.
        /// </summary>
        public RenderContent Formations;
        public RenderContent Members;
        public RenderContent Groups;
        public bool CuttingsPhotoOn;
        
        /// <summary>
        /// Default fills Cpi but not Logs, so any code that reads Logs, such as
        /// LogPrefs.GetPlotsCount, needs a LogPrefs assigned first.
        /// </summary>
        public CpiPreferences Cpi;
        public LogPrefs Logs;
        public Guid[] LogDependantWellboreIds;

        /// <summary>
        /// Each access builds a new instance, so a caller changing it never affects another caller.
        /// </summary>
        public static WellViewPreferences Default => new WellViewPreferences
        {
            FlatOn = FlatOnPreferences.Default,
            ShowContentDrawerOpen = true,
            CpiDrawerOpen = true,
            RelativeGraphsDrawerOpen = true,
            Formations = RenderContent.Default,
            Members = RenderContent.Default,
            Groups = RenderContent.Default,
            CuttingsPhotoOn = true,
            Cpi = CpiPreferences.Default
        };
    }

    /// <summary>
    /// FlatOnPreferences is a class, so FlatOn holds a reference. If one object is assigned to two
    /// preference sets, an edit through either of them shows in both.
    /// </summary>
    [Serializable]
    public class FlatOnPreferences
    {
        public PlotSource Source;
        public string Welltop;
        public Alignment Alignment;

        public FlatOnPreferences(PlotSource source, string welltop, Alignment alignment)
        {
            Source = source;
            Welltop = welltop;
            Alignment = alignment;
        }

        /// <summary>
        /// The start state is PlotSource.Empty with the welltop name "None" and top alignment.
        /// </summary>
        public static FlatOnPreferences Default => new FlatOnPreferences(PlotSource.Empty, "None", Alignment.Top);
    }

    [Serializable]
    public struct RenderContent
    {
        public bool LabelsOn;
        public bool TubesOn;

        /// <summary>
        /// A struct still has the implicit parameterless form, and new RenderContent() gives both
        /// flags false. That differs from Default, and it is also what a never-assigned
        /// RenderContent field holds.
        /// </summary>
        public RenderContent(bool labelsOn, bool tubesOn)
        {
            LabelsOn = labelsOn;
            TubesOn = tubesOn;
        }

        /// <summary>
        /// Labels and tubes both start on.
        /// </summary>
        public static RenderContent Default => new RenderContent(true, true);
    }

    [Serializable]
    public class CpiPreferences
    {
        /// <summary>
        /// Default turns ContentOn and SharedWelltopsOnly on. A CpiPreferences made with new and no
        /// initializer has both false and null welltop names.
        /// </summary>
        public bool ContentOn;
        
        public bool CoalOn;
        public bool SharedWelltopsOnly;
        public string FromWelltop;
        public string ToWelltop;
        
        /// <summary>
        /// Default calls CpiItem.Default once per field, so Phie, Swe and Vsh are three separate
        /// objects. Changing the range of one leaves the other two unchanged.
        /// </summary>
        public CpiItem Phie;
        public CpiItem Swe;
        public CpiItem Vsh;

        public WellpathTaskbar.CpiLevel ColoringLevel;
        
        /// <summary>
        /// The welltop bounds use the same "None" name as the flat-on default. Coal starts off and
        /// pay is the coloring level.
        /// </summary>
        public static CpiPreferences Default => new CpiPreferences
        {
            ContentOn = true,
            CoalOn = false,
            SharedWelltopsOnly = true,
            FromWelltop = "None",
            ToWelltop = "None",
            Phie = CpiItem.Default,
            Swe = CpiItem.Default,
            Vsh = CpiItem.Default,
            ColoringLevel = WellpathTaskbar.CpiLevel.Pay
        };
    }

    [Serializable]
    public class CpiItem
    {
        /// <summary>
        /// A range equal to FloatRange.Zero counts as unset. Default is therefore invalid even
        /// though Use is true.
        /// </summary>
        public bool IsValid => Range != FloatRange.Zero;
        public FloatRange Range;
        public bool Use;
        
        public CpiItem(FloatRange range, bool use)
        {
            Range = range;
            Use = use;
        }
        
        public static CpiItem Default  => new CpiItem(FloatRange.Zero, true);
    }

    /// <summary>
    /// Each widget's preferences are paired with a user index field of the same prefix.
    /// </summary>
    [Serializable]
    public class CuttingsPreferences
    {
        /// <summary>
        /// No defaults are declared in this class. The four graph flags start false, the user
        /// indices start at 0, and the widget preference fields and model arrays start null.
        /// </summary>
        public bool RelativeElementGraphsOn; 
        public bool RelativeElementRatioGraphsOn;
        public bool RelativeMoleculeGraphsOn;
        public bool RelativeMineralsGraphsOn;
        
        /// <summary>
        /// Each slot is typed as the IWidgetPrefs interface, so any implementing type can be stored
        /// there and kept with its user index.
        /// </summary>
        public IWidgetPrefs ElementsWidgetPreferences;
        public int ElementsWidgetUserIndex;
        
        public IWidgetPrefs ElementsRatioWidgetPreferences;
        public int ElementsRatioWidgetUserIndex;
        
        public IWidgetPrefs MoleculesWidgetPreferences;
        public int MoleculesWidgetUserIndex;
        
        public IWidgetPrefs MineralsWidgetPreferences;
        public int MineralsWidgetUserIndex;
        
        public LogGraphModel[] ElementGraphModels;
        public LogGraphModel[] ElementRatioGraphModels;
        public LogGraphModel[] MoleculesGraphModels;
        public LogGraphModel[] MineralsGraphModels;
        public PieChartModel[] MoleculesPieChartModels;
    }

    [Serializable]
    public class LogPrefs
    {
        /// <summary>
        /// All three arrays must be set. For example, lengths 2, 0 and 1 give "Plots: 2 bar, 1
        /// scatter, 0 pie".
        /// </summary>
        public string GetPlotsCount(Wellbore[] wellbores)
            => $"Plots: {LogGraphs.Length} bar, {ScatterPlots.Length} scatter, {PieCharts.Length} pie";

        /// <summary>
        /// A plot type that is missing from this dictionary has no stored scale flag. The
        /// Dictionary indexer throws KeyNotFoundException for it, so reads need TryGetValue or
        /// ContainsKey.
        /// </summary>
        public Dictionary<PlotItemType, bool> RelativeGraphScales;
        /// <summary>
        /// These nullable flags have three states. Null means no choice has been stored, which is
        /// distinct from an explicit false.
        /// </summary>
        public bool? RelativePorpermHelPorScale;
        public bool? RelativePorpermSumPorScale;
        public bool? RelativePorpermHorPermScale;
        
        /// <summary>
        /// Holds one IWidgetPrefs per plot type for the input widgets. Like the other dictionaries
        /// here, it starts null and must be created before entries are added.
        /// </summary>
        public Dictionary<PlotItemType, IWidgetPrefs> InputWidgetPrefs;
        public string SelectedMineralgySection;

        public LogGraphModel[] LogGraphs;
        public PieChartModel[] PieCharts;
        public ScatterPlotModel[] ScatterPlots;

        #region Input widgets

        /// <summary>
        /// Per plot type, these hold the index of the bar plot, and of the scatter X and Y plots,
        /// that input widgets target.
        /// </summary>
        public Dictionary<PlotItemType, int> TargetBarPlotIndices;
        public Dictionary<PlotItemType, int> TargetScatterPlotXIndices;
        public Dictionary<PlotItemType, int> TargetScatterPlotYIndices;
        #endregion
    }

    /// <summary>
    /// Equality covers only plotSource, the Selection contents and Parameters. Two graphs that
    /// differ only in wellbore, position, alignment, plot type, scale type or locked scales are
    /// equal.
    /// </summary>
    [Serializable]
    public class LogGraphModel : IEquatable<LogGraphModel>
    {
        public Guid WellboreId;
        public float PositionX;
        public GraphAlignment Alignment;
        public GraphPlotType PlotType;
        public GraphScaleType ScaleType;
        public PlotSource plotSource;
        /// <summary>
        /// Selection is compared element by element through EqualsCollection. Two separately built
        /// arrays that hold the same names therefore make the graphs equal.
        /// </summary>
        public string[] Selection;
        public FloatRange[] LockedScales;

        /// <summary>
        /// Compared with object.Equals, so the stored object's own equality decides.
        /// </summary>
        public object Parameters;

        public bool Equals(LogGraphModel other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Equals(Parameters, other.Parameters) resolves to the static object.Equals. Two nulls
            // are equal, a single null is not, and otherwise the first object's own Equals
            // decides.
            return plotSource.Equals(other.plotSource) && Pres.Utils.Collections.ListExtensions.EqualsCollection(Selection, other.Selection) && Equals(Parameters, other.Parameters);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Comparing exact runtime types keeps equality symmetric: an instance of a derived
            // type never equals a base instance, even when the compared fields match.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            // The cast cannot fail here, because the type check above has already proved that obj
            // is exactly a LogGraphModel.
            return Equals((LogGraphModel)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies the running value by 397 and XORs in the next field's hash,
                // using 0 for a null field. Swapping the order of the fields therefore changes the
                // result.
                var hashCode = plotSource.GetHashCode();
                hashCode = (hashCode * 397) ^ (Selection != null ? Selection.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Parameters != null ? Parameters.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Equality covers only the welltop source, the welltop and plotSource. Wellbore and position
    /// are ignored.
    /// </summary>
    [Serializable]
    public class PieChartModel : IEquatable<PieChartModel>
    {
        public Guid WellboreId;
        /// <summary>
        /// New charts apply their stored position unless this is turned off.
        /// </summary>
        public bool ApplyPosition { get; set; } = true;
        public Vector2 WidgetPosition;
        public PlotSource WelltopSource;
        public string Welltop;
        public PlotSource plotSource;
        
        public bool Equals(PieChartModel other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Welltop is compared with string ==, which compares contents ordinally. Two charts on
            // the same welltop name match even when the strings are different objects.
            return WelltopSource.Equals(other.WelltopSource) && Welltop == other.Welltop && plotSource.Equals(other.plotSource);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PieChartModel)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: with a WelltopSource hash of 2, a null Welltop and a plotSource hash of
                // 3, the value goes 2*397=794, then 794^0=794, then 794*397=315218, and finally
                // 315218^3=315217.
                var hashCode = WelltopSource.GetHashCode();
                hashCode = (hashCode * 397) ^ (Welltop != null ? Welltop.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ plotSource.GetHashCode();
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Equality ignores wellbore, position, both axis scale types and ScaleType.
    /// </summary>
    [Serializable]
    public class ScatterPlotModel : IEquatable<ScatterPlotModel>
    {
        public Guid WellboreId;
        /// <summary>
        /// Starts true, the same as PieChartModel.ApplyPosition, and is not part of equality.
        /// </summary>
        public bool ApplyPosition { get; set; } = true;
        public Vector2 WidgetPosition;
        public PlotSource plotSourceX;
        public string SelectedX;
        public object SelectedXParameters;
        /// <summary>
        /// ScaleTypeX and ScaleTypeY are not compared, but CustomScaleX and CustomScaleY are. Two
        /// plots with the same custom scale values and different scale types therefore count as
        /// equal.
        /// </summary>
        public GraphScaleType ScaleTypeX;
        public float CustomScaleX;
        public PlotSource plotSourceY;
        public string SelectedY;
        public object SelectedYParameters;
        public GraphScaleType ScaleTypeY;
        public float CustomScaleY;
        public PlotSource WelltopSource;
        public string Welltop;
        public PlotSource ColoringWelltopSource;
        public ColoringType ColoringType;
        /// <summary>
        /// ScaleType is an AxisScaleType, a different enum from the GraphScaleType used by the two
        /// per-axis fields.
        /// </summary>
        public AxisScaleType ScaleType; 

        public bool Equals(ScatterPlotModel other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // CustomScaleX and CustomScaleY use float.Equals, so two NaN scales compare equal.
            return plotSourceX.Equals(other.plotSourceX) && SelectedX == other.SelectedX && Equals(SelectedXParameters, other.SelectedXParameters) && CustomScaleX.Equals(other.CustomScaleX) && plotSourceY.Equals(other.plotSourceY) && SelectedY == other.SelectedY && Equals(SelectedYParameters, other.SelectedYParameters) && CustomScaleY.Equals(other.CustomScaleY) && WelltopSource.Equals(other.WelltopSource) && Welltop == other.Welltop && ColoringWelltopSource.Equals(other.ColoringWelltopSource) && ColoringType == other.ColoringType;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ScatterPlotModel)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = plotSourceX.GetHashCode();
                hashCode = (hashCode * 397) ^ (SelectedX != null ? SelectedX.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SelectedXParameters != null ? SelectedXParameters.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CustomScaleX.GetHashCode();
                hashCode = (hashCode * 397) ^ plotSourceY.GetHashCode();
                hashCode = (hashCode * 397) ^ (SelectedY != null ? SelectedY.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SelectedYParameters != null ? SelectedYParameters.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CustomScaleY.GetHashCode();
                hashCode = (hashCode * 397) ^ WelltopSource.GetHashCode();
                hashCode = (hashCode * 397) ^ (Welltop != null ? Welltop.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ColoringWelltopSource.GetHashCode();
                // The enum's integer value feeds the hash.
                hashCode = (hashCode * 397) ^ (int)ColoringType;
                return hashCode;
            }
        }
    }



    /// <summary>
    /// Holds the flat-on welltop and alignment as two separate fields instead of a
    /// FlatOnPreferences.
    /// </summary>
    [Serializable]
    public class WellViewPreferences2
    {
        //View
        public bool FullViewBuild;
        /// <summary>
        /// Unlike WellViewPreferences, this type has no WellboreIdentifiers, ShowContentDrawerOpen
        /// or RelativeGraphsDrawerOpen field. None of its fields has an initializer, so all of them
        /// start at their type defaults.
        /// </summary>
        public bool SidePanelOpen;

        public bool HideFilters;
        public bool HideMinimap;
        /// <summary>
        /// FlatOnWelltop and FlatOnAlignment line up with FlatOnPreferences.Welltop and Alignment,
        /// but no field here matches its Source.
        /// </summary>
        public string FlatOnWelltop;
        public Alignment FlatOnAlignment;
        public bool CpiDrawerOpen;
        public RenderContent Formations;
        public RenderContent Members;
        public RenderContent Groups;
        public bool CuttingsPhotoOn;

        public CpiPreferences Cpi;
        public LogPrefs Logs;
        public Guid[] LogDependantWellboreIds;

        public static WellViewPreferences Default => new WellViewPreferences
        {
            FlatOn = FlatOnPreferences.Default,
            ShowContentDrawerOpen = true,
            CpiDrawerOpen = true,
            RelativeGraphsDrawerOpen = true,
            Formations = RenderContent.Default,
            Members = RenderContent.Default,
            Groups = RenderContent.Default,
            CuttingsPhotoOn = true,
            Cpi = CpiPreferences.Default
        };
    }
}
