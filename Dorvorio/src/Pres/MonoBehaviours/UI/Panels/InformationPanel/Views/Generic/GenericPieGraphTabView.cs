using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views.Generic
{
    /// <summary>
    /// A pie graph tab, shown as its legend: one row per slice with the slice colour, its label
    /// and its share of the total in percent.
    /// </summary>
    public class GenericPieGraphTabView : ITabView
    {
        private readonly RectTransform _content;

        public string Name { get; }

        public GenericPieGraphTabView(SerializablePieGraphModel model)
        {
            Name = model.Name;
            _content = UiSetupProvider.NewVerticalLayout(model.Name, null, null, new LayoutSettings(new RectOffset(4, 4, 4, 4), 2, true, false, true, false));

            var items = model.Items ?? new SerializablePieGraphModel.PieItemDto[0];
            var total = 0d;
            foreach (var item in items) total += item.Value;

            foreach (var item in items)
            {
                var share = total > 0 ? item.Value / total * 100 : 0;
                var row = GenericListTabView.AddRow(_content, item.Label, $"{share.FormatComma(1)}%");
                row.color = item.Color.ToUnityColor();
            }
        }

        public RectTransform GetContent() => _content;

        public void Dispose()
        {
            if (_content) Object.Destroy(_content.gameObject);
        }
    }
}
