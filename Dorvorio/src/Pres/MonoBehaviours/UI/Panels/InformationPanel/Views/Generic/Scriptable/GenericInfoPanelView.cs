/*
 * Turns a stored GenericInfoPanelViewModel into info panel tabs, built once in the constructor and
 * in the stored order. CreateTab picks the tab's type by the stored tab's runtime type. Pie graphs
 * get their own view. Every other kind is flattened into a GenericListTabView of text rows, image
 * URLs or both, with null content read as empty. Dispose passes on to every tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views.Generic.Scriptable
{
    /// <summary>
    /// The info panel of a stored view model: one tab per stored tab, in the stored order. Tabs
    /// of an unknown kind are left out.
    /// </summary>
    public class GenericInfoPanelView : IInfoPanelView
    {
        private readonly GenericInfoPanelViewModel _viewModel;

        public string Name => _viewModel.Name;
        public DataType DataType => _viewModel.DataType;
        public ITabView[] Tabs { get; }
        /// <summary>
        /// This is the first tab's content, or null when there are no tabs.
        /// </summary>
        public RectTransform GeneralTab => Tabs.FirstOrDefault()?.GetContent();

        /// <summary>
        /// Writes the stored view model to the log.
        /// </summary>
        public Action InspectView => () => Debug.Log(JsonConvert.SerializeObject(_viewModel, Formatting.Indented));

        public GenericInfoPanelView(GenericInfoPanelViewModel viewModel)
        {
            _viewModel = viewModel;
            // Null stored tabs are dropped before conversion; the rest keep their order.
            Tabs = viewModel.Tabs.Where(t => t != null).Select(CreateTab).ToArray();
        }

        private static ITabView CreateTab(IInfoPanelTab tab)
        {
            switch (tab)
            {
                case SerializablePieGraphModel pie:
                    return new GenericPieGraphTabView(pie);
                case SerializableTextListTabViewModel list:
                    // Null content gives a tab with its name and no rows.
                    return new GenericListTabView(tab.Name, list.Content ?? new Dictionary<string, string>());
                case SerializableTextListTabViewModelNew list:
                    // These variants store object values, which AsText turns into strings.
                    return new GenericListTabView(tab.Name, AsText(list.Content));
                case SerializableTextListAndImageTabViewModel list:
                    // The single URL is wrapped in an array. GenericListTabView skips it if it is
                    // null or empty.
                    return new GenericListTabView(tab.Name, list.Content ?? new Dictionary<string, string>(), new[] { list.Url });
                case SerializableTextListAndImageTabViewModelNew list:
                    return new GenericListTabView(tab.Name, AsText(list.Content), new[] { list.Url });
                case SerializableDescriptionViewModel description:
                    // The empty key makes AddRow print the description text alone. If Content is
                    // null, every row's value is null and prints as empty.
                    return new GenericListTabView(tab.Name, new Dictionary<string, string>
                    {
                        { "", description.Content?.DescriptionText },
                        { "Source", description.Content?.Source },
                        { "Updated", description.Content?.DateUpdated }
                    });
                case SerializableTaskListViewModel tasks:
                    return new GenericListTabView(tab.Name, (tasks.Tasks ?? new List<TaskModelDto>())
                        .Select(t => new KeyValuePair<string, string>(t.Category, $"{t.Type}: {t.Status} ({t.ExpiryDate})")));
                case SerializableAxisGraphModel graph:
                    // All series are flattened into one row per point. The label is the series
                    // name plus the point's name, or its X value when the name is empty, and the
                    // row's value is Y. For example, series "Rate" with an unnamed point at (3,
                    // 12.5) gives "Rate 3: 12.5". ToString follows the current culture, so
                    // decimals may print with a comma.
                    return new GenericListTabView(tab.Name, (graph.Graphs ?? new SerializableAxisGraphModel.SeriesModelJson[0])
                        .SelectMany(s => (s.PointsJson ?? new SerializableAxisGraphModel.PointJson[0]).Select(p =>
                            new KeyValuePair<string, string>($"{s.Name} {(string.IsNullOrEmpty(p.Name) ? p.Position.X.ToString() : p.Name)}", p.Position.Y.ToString()))));
                case SerializableImageOnlyViewModel image:
                    return new GenericListTabView(tab.Name, new Dictionary<string, string>(), new[] { image.Url });
                case SerializableImageGalleryViewModel gallery:
                    // A null URL array is handled by GenericListTabView as no images.
                    return new GenericListTabView(tab.Name, new Dictionary<string, string>(), gallery.Urls);
                // A tab of an unknown kind still appears, with its name and no rows.
                default:
                    return new GenericListTabView(tab.Name, new Dictionary<string, string>());
            }
        }

        /// <summary>
        /// A null dictionary gives no rows. A null value gives null text, which AddRow prints as
        /// empty.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> AsText(Dictionary<string, object> content) =>
            (content ?? new Dictionary<string, object>()).Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value?.ToString()));

        public void Dispose()
        {
            // Each tab destroys its own content when disposed.
            foreach (var tab in Tabs)
            {
                tab.Dispose();
            }
        }
    }
}
