/*
 * Defines the serializable models behind an info panel. InfoPanelViewModel names the content the
 * panel refers to and wraps a SerializableInfoPanelViewModel built from IInfoPanelTab instances,
 * or taken from a DTO. Each tab class derives from SerializableBaseInfoPanelTabViewModel, takes
 * its Name at construction and fixes its kind by overriding TabType. Nested structs and the small
 * value types at the end hold graph series, points, axis settings, padding and 2D positions.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.Internal.InfoPanels
{
	/// <summary>
	/// Keeps the referenced content's data type as a string, so the DTO constructor can copy it
	/// without converting it back to DataType.
	/// </summary>
	public class InfoPanelViewModel : IContentReference
	{
		public string ReferenceContentType { get; }

		public Guid ReferenceContentId { get; set; }
		public string ReferenceDataType { get; }
		public string ReferenceContentName { get; set; }

		public SerializableInfoPanelViewModel ViewModel { get; set; }

		public InfoPanelViewModel(
			string referenceContentName,
			DataType referenceContentDataType,
			string referenceContentType,
			Guid referenceContentId,
			IInfoPanelTab[] tabsViewModel)
		{
			ReferenceContentType = referenceContentType;
			ReferenceContentId = referenceContentId;
			// Enum ToString gives the member name, which is the form the DTO path then carries
			// unchanged.
			ReferenceDataType = referenceContentDataType.ToString();
			ReferenceContentName = referenceContentName;

			ViewModel = new SerializableInfoPanelViewModel(
				referenceContentName,
				referenceContentDataType,
				tabsViewModel);
		}
		
		public InfoPanelViewModel(InfoPanelViewModelDto dto)
		{
			ReferenceContentType = dto.ReferenceContentType;
			// Guid.Parse throws on a null or malformed ID string instead of falling back to
			// Guid.Empty.
			ReferenceContentId = Guid.Parse(dto.ReferenceContentId);
			ReferenceDataType = dto.ReferenceDataType;
			ReferenceContentName = dto.ReferenceContentName;
			ViewModel = dto.TabsViewModel;
		}
	}

    /// <summary>
    /// Name is set once in the constructor, and each subclass supplies its own TabType through an
    /// override.
    /// </summary>
    public abstract class SerializableBaseInfoPanelTabViewModel : IInfoPanelTab
    {
        protected SerializableBaseInfoPanelTabViewModel(string name)
        {
	        Name = name;
        }

        public abstract InfoPanelTabType TabType { get; }
        public string Name { get; }
    }

    /// <summary>
    /// Holds string-only values. The "New" variant below holds object values under the same
    /// TabType, so TabType alone does not show which Content shape a tab carries.
    /// </summary>
    [Serializable]
	public class SerializableTextListTabViewModel : SerializableBaseInfoPanelTabViewModel
    {
        public Dictionary<string, string> Content;

        public override InfoPanelTabType TabType => InfoPanelTabType.TextList;
        public SerializableTextListTabViewModel(string name, Dictionary<string, string> content)
            : base(name)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Object values let one entry hold a number or a nested object; both text-list variants report
    /// TextList.
    /// </summary>
    [Serializable]
    public class SerializableTextListTabViewModelNew : SerializableBaseInfoPanelTabViewModel
    {
        public Dictionary<string, object> Content;
        public override InfoPanelTabType TabType => InfoPanelTabType.TextList;

        public SerializableTextListTabViewModelNew(string name, Dictionary<string, object> content)
            : base(name)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Adds one image URL to the string key/value list; the constructor's imageUrl argument is
    /// stored as Url.
    /// </summary>
    [Serializable]
	public class SerializableTextListAndImageTabViewModel : SerializableBaseInfoPanelTabViewModel
    {
        public Dictionary<string, string> Content;
		public string Url { get; set; }

		public override InfoPanelTabType TabType => InfoPanelTabType.TextListAndImage;

        public SerializableTextListAndImageTabViewModel(
			string name, Dictionary<string, string> content, string imageUrl)
	        : base(name)
        {
            Content = content;
			Url = imageUrl;
        }
    }

    /// <summary>
    /// Same as the class above but with object values, and it also reports TextListAndImage.
    /// </summary>
    [Serializable]
    public class SerializableTextListAndImageTabViewModelNew : SerializableBaseInfoPanelTabViewModel
    {
        public Dictionary<string, object> Content;
        public string Url { get; set; }
      
        public override InfoPanelTabType TabType => InfoPanelTabType.TextListAndImage;

        public SerializableTextListAndImageTabViewModelNew(
            string name, Dictionary<string, object> content, string imageUrl)
            : base(name)
        {
            Content = content;
            Url = imageUrl;
        }
    }

	[Serializable]
	public class SerializablePieGraphModel : SerializableBaseInfoPanelTabViewModel
    {
	    public enum PieType
	    {
		    HalfPie,
		    WholePie,
		    Rings,
		    Pie,
		    Doughnut,
		    Regular
	    }

	    /// <summary>
	    /// One slice: a label, its numeric value and the colour to draw it with, all set only
	    /// through the constructor.
	    /// </summary>
	    [Serializable]
	    public struct PieItemDto
	    {
		    public string Label { get; }
		    public double Value { get; }
		    public RGB Color { get; }

		    public PieItemDto(
			    string label,
			    double value,
			    RGB color)
		    {
			    Label = label;
			    Value = value;
			    Color = color;
		    }
	    }

        public override InfoPanelTabType TabType => InfoPanelTabType.PieGraph;

        public PieType Type { get; }
        public PieItemDto[] Items { get; }

        public SerializablePieGraphModel(string name, PieType type, PieItemDto[] items) : base(name)
	    {
	        Type = type;
	        Items = items;
        }
    }

	[Serializable]
    public class SerializableAxisGraphModel : SerializableBaseInfoPanelTabViewModel
    {
	    public enum AxisType
	    {
		    Line,
		    Bar,
		    BarStacked,
		    Year
	    }

        /// <summary>
        /// Align and Labeling are never set by either constructor, so they keep their first
        /// members, Group and ValueTicks, until assigned.
        /// </summary>
        public AxisType Type;

	    public enum AlignType
	    {
		    Group,
		    Parallel
	    }

	    public enum ColoringType
	    {
		    Point,
		    Graph
	    }

	    public AlignType Align;

		public enum LabelingType
	    {
		    ValueTicks,
		    Groups
	    }
	    
	    public LabelingType Labeling;

        /// <summary>
        /// One named, coloured series; its points may carry their own name and colour.
        /// </summary>
        [Serializable]
        public struct SeriesModelJson
        {
            public string Name;
            public RGB Color;
            public PointJson[] PointsJson;

            public SeriesModelJson(string name, RGB color, PointJson[] pointsJson)
            {
                Name = name;
                Color = color;
                PointsJson = pointsJson;
            }
        }

        [Serializable]
        public struct PointJson
        {
            public Vector2Json Position;
            public string Name;
            public RGB Color;

            /// <summary>
            /// A bare position gets an empty name and RGB(0, 0, 0).
            /// </summary>
            public PointJson(Vector2Json position)
                : this(position, string.Empty, new RGB(0, 0, 0))
            {

            }

            public PointJson(Vector2Json position, string name, RGB color)
            {
                Position = position;
                Name = name;
                Color = color;
            }
        }

        [Serializable]
        public struct GraphSettingsJson
        {
            public RectBoundsJson Padding;

            /// <summary>
            /// An axis label plus an offset for placing that label.
            /// </summary>
            [Serializable]
            public struct AxisJson
            {
                public string Label;
                public Vector2Json LabelOffset;

                public AxisJson(string label)
                    : this(label, Vector2Json.Zero)
                {

                }

                public AxisJson(string label, Vector2Json labelOffset)
                {
                    Label = label;
                    LabelOffset = labelOffset;
                }

                /// <summary>
                /// None means an empty label with zero offset.
                /// </summary>
                public static AxisJson None => new AxisJson(string.Empty, Vector2Json.Zero);
            }

            public AxisJson AxisX;
            public AxisJson AxisY;

            public bool ShowLegend;

            public GraphSettingsJson(RectBoundsJson padding, AxisJson axisX, AxisJson axisY, bool showLegend)
            {
                Padding = padding;
                AxisX = axisX;
                AxisY = axisY;
                ShowLegend = showLegend;
            }

            /// <summary>
            /// None gives zero padding and unlabelled axes, but ShowLegend is true.
            /// </summary>
            public static GraphSettingsJson None => new GraphSettingsJson(
                RectBoundsJson.Zero, AxisJson.None, AxisJson.None, true);
        }

        /// <summary>
        /// Newtonsoft uses this constructor when building the object from JSON; it wraps the single
        /// series in a one-element array and chains to the array constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SerializableAxisGraphModel(
	        string name, 
	        AxisType type, 
	        SeriesModelJson graph, 
	        GraphSettingsJson? settings = null)
	    : this(name, type, new[] { graph }, settings)
        {
        }

        /// <summary>
        /// The initializer runs for both constructors, because the single-series one chains through
        /// this(...), so Coloring starts as Graph rather than the enum default Point.
        /// </summary>
        public ColoringType Coloring = ColoringType.Graph;
        
        public SerializableAxisGraphModel(
	        string name, 
	        AxisType type, 
	        SeriesModelJson[] graphs, 
	        GraphSettingsJson? settings = null)
            : base(name)
        {
            Type = type;
            Graphs = graphs;

            // A null settings argument is replaced, so Settings holds GraphSettingsJson.None and
            // the legend is shown.
            Settings = settings ?? GraphSettingsJson.None;
        }
        
        /// <summary>
        /// Every AxisType, Line included, reports BarGraph; the Type field is what tells line, bar,
        /// stacked bar and year graphs apart.
        /// </summary>
        public override InfoPanelTabType TabType => InfoPanelTabType.BarGraph;

        public SeriesModelJson[] Graphs;
        public GraphSettingsJson Settings;
    }

    [Serializable]
    public class SerializableTaskListViewModel : SerializableBaseInfoPanelTabViewModel
    {
        /// <summary>
        /// This Name hides the base Name. The constructor gives both the same value, but a later
        /// assignment changes only this one, and code that reads through the base type sees the
        /// original.
        /// </summary>
        public string Name { get; set; }
        public List<string> Legends { get; }
        public List<TaskModelDto> Tasks { get; }

        public SerializableTaskListViewModel(string name, List<string> legends, List<TaskModelDto> tasks) 
	        : base(name)
        {
            Name = name;
            Legends = legends;
            Tasks = tasks;
        }

        public override InfoPanelTabType TabType => InfoPanelTabType.TaskList;
    }

    [Serializable]
    public class SerializableDescriptionViewModel : SerializableBaseInfoPanelTabViewModel
    {
        public DescriptionContent Content;

        public override InfoPanelTabType TabType => InfoPanelTabType.Description;

        public SerializableDescriptionViewModel(string name, DescriptionContent content) 
	        : base(name)
        {
            Content = content;
        }
    }

    [Serializable]
    public class SerializableImageOnlyViewModel : SerializableBaseInfoPanelTabViewModel
    {
        public string Url;

        public SerializableImageOnlyViewModel(string name, string url)
	        : base(name)
        {
            Url = url;
        }

        public override InfoPanelTabType TabType => InfoPanelTabType.ImageOnly;
    }

    [Serializable]
    public class SerializableImageGalleryViewModel : SerializableBaseInfoPanelTabViewModel
    {
        public List<string> Urls;

        public SerializableImageGalleryViewModel(string name, List<string> urls)
	        : base(name)
        {
            Urls = urls;
        }

        public override InfoPanelTabType TabType => InfoPanelTabType.ImageGallery;
    }

    /// <summary>
    /// One task row. Every field is text, and ExpiryDate is not parsed as a date.
    /// </summary>
    [Serializable]
    public class TaskModelDto
    {
        public string Category { get; }
        public string Type { get; }
        public string Status { get; }
        public string ExpiryDate { get; }

        public TaskModelDto(string category, string type, string status, string expiryDate)
        {
            // A null argument becomes "Not Set"; an empty string is kept as given.
            Category = category ?? "Not Set";
            Type = type ?? "Not Set";
            Status = status ?? "Not Set";
            ExpiryDate = expiryDate ?? "Not Set";
        }
    }

    /// <summary>
    /// DateUpdated is kept as the text supplied, with no date parsing.
    /// </summary>
    [Serializable]
    public class DescriptionContent
    {
        public string DescriptionText { get; }
        public string Source { get; }

        public string DateUpdated { get; }

        public DescriptionContent(string descriptionText, string source, string dateUpdated)
        {
	        DescriptionText = descriptionText;
            Source = source;
            DateUpdated = dateUpdated;
        }
    }

	/// <summary>
	/// Padding in the constructor's order: top, left, bottom, right.
	/// </summary>
	[Serializable]
    public struct RectBoundsJson
    {
	    public float Top;
	    public float Left;
		
	    public float Bottom;
	    public float Right;

        public RectBoundsJson(float top, float left, float bottom, float right)
        {
	        Top = top;
	        Left = left;
	        Bottom = bottom;
	        Right = right;
        }

        public static RectBoundsJson Zero => new RectBoundsJson(0f, 0f, 0f, 0f);
    }

	/// <summary>
	/// A 2D point or offset in double precision; Zero and One build new values on each access.
	/// </summary>
	[Serializable]
    public struct Vector2Json
    {
        public double X;
        public double Y;

        public Vector2Json(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Vector2Json Zero => new Vector2Json(0.0, 0.0);
        public static Vector2Json One => new Vector2Json(1.0, 1.0);
    }
}
