/*
 * Fills a reusable table row from a data source model: name, icon, and one freshly created child
 * row per layer, each able to load just its own layer. The data source's loading state is pushed
 * to every layer row when the row is filled and again on each change. Expanding or collapsing
 * shows or hides the layer rows, writes the new state back into the model and stores the resulting
 * row height in the model.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.IO.DataSources;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources
{
    /// <summary>
    /// One data source of the old data sources list: a header to expand it and to load its
    /// included layers, and a row per layer below it.
    /// </summary>
    public class DataSourceLoaderUi : TableViewRow<DataSourceUiModel>
    {
        private const float HeaderHeight = 28f;
        private const float LayerRowHeight = 24f;

        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _icon;
        [SerializeField] private Button _expandButton;
        [SerializeField] private Button _loadButton;
        [SerializeField] private RectTransform _layersContainer;
        [SerializeField] private DataSourceSubLayerUi _layerRowPrefab;

        private DataSourceUiModel _model;
        private readonly List<DataSourceSubLayerUi> _layerRows = new List<DataSourceSubLayerUi>();

        public override void InitBase()
        {
            _expandButton.onClick.AddListener(() => SetExpanded(!_model.IsExpanded));
            _loadButton.onClick.AddListener(LoadIncluded);
        }

        public override void Init(DataSourceUiModel data)
        {
            // The row is reused for other models, so the previous source's state event is
            // unsubscribed before the new one is hooked.
            if (_model != null) _model.DataSource.State.OnChanged -= SetSourceState;
            _model = data;
            _label.text = data.DataSource.Name;
            _icon.sprite = data.DataSource.Icon;
            data.DataSource.State.OnChanged += SetSourceState;

            // Old layer rows are cleared and destroyed, then rebuilt from the new model's layers.
            foreach (var row in _layerRows) row.Clear();
            foreach (var row in _layerRows) Destroy(row.gameObject);
            _layerRows.Clear();
            foreach (var layerModel in data.LayerModels)
            {
                var row = Instantiate(_layerRowPrefab, _layersContainer).Init(layerModel);
                row.OnLoad = () => data.DataSource.LoadAndDrawData(new[] { layerModel.Layer });
                _layerRows.Add(row);
            }

            // Pushes the current state now, without waiting for the next change.
            SetSourceState(data.DataSource.State.Value);
            SetExpanded(data.IsExpanded);
        }

        private void SetSourceState(ContentLoadingState state)
        {
            foreach (var row in _layerRows) row.SetSourceState(state);
        }

        private void SetExpanded(bool expanded)
        {
            // Stored in the model so the expanded state survives when the row is filled again.
            _model.IsExpanded = expanded;
            _layersContainer.gameObject.SetActive(expanded);
            // For example, three layers expanded give 28 + 3 × 24 = 100, and collapsed gives 28.
            _model.UiHeight.Value = HeaderHeight + (expanded ? LayerRowHeight * _layerRows.Count : 0);
        }

        private void LoadIncluded()
        {
            // Only layers whose toggle is on are loaded, all in one call; if none are on, nothing
            // happens.
            var layers = _model.LayerModels.Where(m => m.IsToggleOn).Select(m => m.Layer).ToArray();
            if (layers.Length > 0) _model.DataSource.LoadAndDrawData(layers);
        }

        public override void SetTheme(IUiStyle style)
        {
            _label.StyleText(TextType.Menu);
            _icon.color = style.IconColor;
            _expandButton.SetSelectableColors(SelectableStyle.Icon);
            _loadButton.StyleButton(style, SelectableStyle.Standard, true);
            foreach (var row in _layerRows) row.SetTheme(style);
        }
    }
}
