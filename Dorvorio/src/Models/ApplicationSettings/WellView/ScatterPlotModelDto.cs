/*
 * Saves a ScatterPlotModel as strings, vectors and nested LogSourceDto objects, and rebuilds it
 * with parse defaults. Enum members go out as names and come back through ParseEnum with a default
 * for each. A null model gives a DTO with only IsValid set to false.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets;

namespace Dorvorio.Models.ApplicationSettings.WellView
{
    public class ScatterPlotModelDto : ISerializable<ScatterPlotModel>
	{
		public string WellboreId;
		public Vector2Json WidgetPosition;
		public LogSourceDto LogSourceX;
		public string SelectedX;
		public string SelectedXParameters;
		public string ScaleTypeX;
		public float CustomScaleX;
		public LogSourceDto LogSourceY;
		public string SelectedY;
		public string SelectedYarameters;
		public string ScaleTypeY;
		public float CustomScaleY;
		public LogSourceDto WelltopSource;
		public string Welltop;
		public LogSourceDto ColoringWelltopSource;
		public string ColoringType;
		public string ScaleType;
		/// <summary>
		/// False when it was built from a null model, in which case every other field keeps its
		/// default.
		/// </summary>
		public bool IsValid;

		public ScatterPlotModelDto(ScatterPlotModel source)
		{
			IsValid = source != null;
			if (!IsValid) return;
			// The Guid goes out as text and ToNiceObject reads it back with Guid.Parse.
			WellboreId = source.WellboreId.ToString();
			WidgetPosition = new Vector2Json(source.WidgetPosition);
			LogSourceX = new LogSourceDto(source.plotSourceX);
			SelectedX = source.SelectedX;
			// Parameters are kept only in string form, and a null one stays null.
			SelectedXParameters = source.SelectedXParameters?.ToString();
			ScaleTypeX = source.ScaleTypeX.ToString();
			CustomScaleX = source.CustomScaleX;
			LogSourceY = new LogSourceDto(source.plotSourceY);
			SelectedY = source.SelectedY;
			SelectedYarameters = source.SelectedYParameters?.ToString();
			ScaleTypeY = source.ScaleTypeY.ToString();
			CustomScaleY = source.CustomScaleY;
			WelltopSource = new LogSourceDto(source.WelltopSource);
			Welltop = source.Welltop;
			ColoringWelltopSource = new LogSourceDto(source.ColoringWelltopSource);
			ColoringType = source.ColoringType.ToString();
			ScaleType = source.ScaleType.ToString();
		}

		public ScatterPlotModel ToNiceObject()
		{
			// A saved coloring type of "Formation" is read as WelltopSource; any other text is
			// parsed as given.
			var fixedColor = ColoringType == "Formation"
				? Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets.ColoringType.WelltopSource.ToString()
				: ColoringType;
			
			// Guid.Parse throws on a null or malformed WellboreId. Unparseable scale types fall
			// back to Linear on each axis and RelativeFit overall, coloring falls back to Depth,
			// and missing welltop sources become PlotSource.Empty.
			return new ScatterPlotModel
			{
				WellboreId = Guid.Parse(WellboreId),
				WidgetPosition = WidgetPosition.ToNiceObject(),
				plotSourceX = LogSourceX.ToNiceObject(),
				SelectedX = SelectedX,
				SelectedXParameters = SelectedXParameters,
				ScaleTypeX = ScaleTypeX.ParseEnum(GraphScaleType.Linear),
				CustomScaleX = CustomScaleX,
				plotSourceY = LogSourceY.ToNiceObject(),
				SelectedY = SelectedY,
				SelectedYParameters = SelectedYarameters,
				ScaleTypeY = ScaleTypeY.ParseEnum(GraphScaleType.Linear),
				CustomScaleY = CustomScaleY,
				WelltopSource = WelltopSource?.ToNiceObject() ?? PlotSource.Empty,
				Welltop = Welltop,
				ColoringWelltopSource = ColoringWelltopSource?.ToNiceObject() ?? PlotSource.Empty,
				ColoringType = fixedColor.ParseEnum(Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets.ColoringType.Depth),
				ScaleType = ScaleType.ParseEnum(AxisScaleType.RelativeFit)
			};
		}
	}
}
