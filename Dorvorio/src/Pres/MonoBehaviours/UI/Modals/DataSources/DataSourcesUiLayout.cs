/*
 * A table layout that shows data-source rows, sizes each row from its model's UiHeight and
 * refreshes a row when that height changes.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources
{
    public class DataSourcesUiLayout : AbstractTableViewLayout<DataSourceUiModel, DataSourceLoaderUi>
    {
        public void SetList(IEnumerable<DataSourceUiModel> dataSources)
        {
            var models = dataSources as DataSourceUiModel[] ?? dataSources.ToArray();

            for (var i = 0; i < models.Length; i++)
            {
                // A per-iteration copy is needed, since a lambda capturing i would see the value
                // left after the loop ends.
                var index = i;
                models[i].UiHeight.OnValueChanged = () => UpdateRowHeight(index);
            }

            SetLayout(models);
        }

        protected override float GetRowHeight(int index) => (float)Data[index].UiHeight;
    }
}
