using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    /// <summary>
    /// The list of search hits under the top bar's search field: one clickable row per hit, built
    /// from the option row prefab. Rows are kept and reused from one search to the next.
    /// </summary>
    public class SearchResultsLayout : MonoBehaviour
    {
        private readonly List<OptionItem> _rows = new List<OptionItem>();
        private int _activeCount;

        public void InitLayout(LabeledAction[] results)
        {
            ClearList();
            foreach (var result in results)
            {
                if (_activeCount == _rows.Count)
                    _rows.Add(Instantiate(UiManager.Instance.PrefabContainer.UiContainer.OptionItemPrefab, transform));

                var row = _rows[_activeCount++];
                row.gameObject.SetActive(true);
                row.transform.SetAsLastSibling();
                row.Init(result, Alignment.Left);
                row.SetTheme(ApplicationSettings.Theme.UiStyle);
            }
        }

        public void ClearList()
        {
            foreach (var row in _rows)
                row.gameObject.SetActive(false);
            _activeCount = 0;
        }

        public void StyleTableView(IUiStyle style)
        {
            for (var i = 0; i < _activeCount; i++)
                _rows[i].SetTheme(style);
        }
    }
}
