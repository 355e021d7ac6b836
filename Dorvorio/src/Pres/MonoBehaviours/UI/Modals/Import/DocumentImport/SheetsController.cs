/*
 * Shows one toggle row per production profile of the import UI and reuses row instances between
 * calls. Init keeps the row list at least as long as the profile list, creates rows only when
 * needed and hides the extras. Each row's state is taken from the static selection list. Toggling
 * a row passes the new state and the profile's ContentId to the import UI's
 * UpdateSelectedProductionProfiles.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.DocumentImport
{
    /// <summary>
    /// One toggle row per production profile read from the workbook; switching a row includes or
    /// leaves out that profile in the import.
    /// </summary>
    public class SheetsController : MonoBehaviour
    {
        [SerializeField] private RectTransform _container;

        /// <summary>
        /// Pool of rows that grows but never shrinks; row i always shows profile i.
        /// </summary>
        private readonly List<OptionItem> _rows = new List<OptionItem>();
        private ProductionProfileImportUi _importUi;

        public void Init(ProductionProfileImportUi importUi)
        {
            _importUi = importUi;
            var profiles = importUi.ProductionProfiles;
            for (var i = 0; i < profiles.Count; i++)
            {
                // Rows are added one at a time, so i equals Count exactly when another is needed.
                // Example: with 3 rows and 5 profiles, rows 3 and 4 are created; later, with 2
                // profiles, rows 2 to 4 are hidden.
                if (i == _rows.Count)
                    _rows.Add(Instantiate(UiManager.Instance.PrefabContainer.UiContainer.OptionItemPrefab, _container));
                _rows[i].gameObject.SetActive(true);
                RefreshToggleUi(i, IsSelected(i));
            }
            for (var i = profiles.Count; i < _rows.Count; i++)
                _rows[i].gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the row of the profile at index as on or off.
        /// </summary>
        public void RefreshToggleUi(int index, bool include)
        {
            // Does nothing before Init or for an index with no row.
            if (_importUi == null || index < 0 || index >= _rows.Count) return;
            var profile = _importUi.ProductionProfiles[index];
            // The getter returns the include value captured in this call, so a changed state shows
            // only after this method is called again.
            _rows[index].Init(new LabeledToggleAction(profile.Name,
                on => _importUi.UpdateSelectedProductionProfiles(on, profile.ContentId), () => include), Alignment.Left);
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var row in _rows.Where(r => r.gameObject.activeSelf))
                row.SetTheme(style);
        }

        /// <summary>
        /// Matches by ContentId against the static selection, so the selection does not depend on
        /// the profile's index.
        /// </summary>
        private bool IsSelected(int index) =>
            ProductionProfileImportUi.SelectedProductionProfiles.Any(p => p.ContentId == _importUi.ProductionProfiles[index].ContentId);
    }
}
