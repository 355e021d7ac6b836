/*
 * Keeps the table of data sources in step with the data manager: each Init and each update event
 * rebuilds the UI models and hands them to the layout. The update event is subscribed once on the
 * first Init and removed when the modal is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Theme;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources
{
    /// <summary>
    /// The old list of data sources to load layers from, kept for development builds.
    /// </summary>
    public class DataSourcesModal : ModalBase
    {
        [SerializeField] private DataSourcesUiLayout _layout;

        private readonly List<DataSourceUiModel> _models = new List<DataSourceUiModel>();
        private bool _baseInited;

        public override string ModalHeader => "Data sources";
        public override Vector2 ModalSize { get; } = new Vector2(600, 600);

        public override void Init()
        {
            if (!_baseInited)
            {
                _baseInited = true;
                Singleton<DataManager>.Instance.OnDataSourcesUpdated += SetDataSources;
            }

            SetDataSources(Singleton<DataManager>.Instance.DataSources);
        }

        private void SetDataSources(IEnumerable<DataSource> dataSources)
        {
            // Old models are disposed before the new set replaces them.
            foreach (var model in _models) model.Dispose();
            _models.Clear();
            _models.AddRange(dataSources.Select(s => new DataSourceUiModel(s)));
            _layout.SetList(_models);
        }

        public override void SetTheme(IUiStyle style)
        {
            _layout.StyleTableView(style);
        }

        private void OnDestroy()
        {
            // Unsubscribes only if Init ever subscribed.
            if (_baseInited) Singleton<DataManager>.Instance.OnDataSourcesUpdated -= SetDataSources;
        }
    }
}
