/*
 * Shows, in a popup aligned to the right, how ownership splits among companies for one source
 * picked from a dropdown. InitOwnership stores the sources and switches between a no-data message
 * and the chart controls. When data exists, it fills the dropdown and draws the first source, and
 * each later dropdown change redraws through RefreshOwnership. Each redraw returns the old rows to
 * a pool, rebuilds the pie chart and lists companies by share. Init must run first, since it
 * creates the pool and adds the dropdown listener.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class OwnershipPopup : PopupPanel
    {
        [SerializeField] private LabeledElement _labeledSourceDropdown;
        [SerializeField] private WMG_GraphRenderer _pieChartRenderer;
        [SerializeField] private RectTransform _companyLayout;
        [SerializeField] private TMP_Text _noDataText;

        [Header("Prefab")]
        [SerializeField] private LabeledSymbol _companyItemPrefab;

        private readonly List<LabeledSymbol> _activeCompanyItems = new();
        private Pool<LabeledSymbol> _companyItemPool;

        private LicenseesState[] _shares;

        public override void Init()
        {
            PreferredAlignment = Alignment.Right;

            // Rows are created under _companyLayout when the pool needs them, and releasing one
            // only deactivates it, so reused rows stay children of the layout.
            _companyItemPool = new Pool<LabeledSymbol>(() => Instantiate(_companyItemPrefab, _companyLayout).BaseInit(LabeledSymbol.FitWidthSetting.FitParent, _companyItemPool, _activeCompanyItems), _ => { }, i => i.gameObject.SetActive(false));

            _labeledSourceDropdown.DropdownTmp.onValueChanged.AddListener(_ => RefreshOwnership());
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _labeledSourceDropdown.SetTheme(style);
            _pieChartRenderer.SetTheme(style);
            _noDataText.StyleText(TextType.Regular);
            _noDataText.fontStyle = FontStyles.Italic;
            _noDataText.SetAlpha(0.5f);

            foreach (LabeledSymbol item in _activeCompanyItems)
            {
                item.SetTheme(style);
            }
        }

        public void InitOwnership(LicenseesState[] shares)
        {
            Clear();

            _shares = shares;

            // One source with data is enough; a null array, or one where no entry has data, shows
            // only the no-data text.
            bool hasData = _shares != null && _shares.HasAny(s => s.HasData);

            SetHasData(hasData);

            if (!hasData) return;

            // The dropdown options follow the order of _shares, so the selected index in
            // RefreshOwnership picks the matching state.
            _labeledSourceDropdown.DropdownTmp.SetOptions(shares.Select(s => s.Source));

            RefreshOwnership();
        }

        private void RefreshOwnership()
        {
            _activeCompanyItems.ReturnToPoolAndClear(_companyItemPool);

            LicenseesState state = _shares[_labeledSourceDropdown.DropdownTmp.value];
            // Rows sort highest share first, so shares 20, 50, 30 are listed as 50%, 30%, 20%,
            // while the pie below keeps the original order.
            ILabelPair[] companyShares = state.Licensees.OrderByDescending(s => s.CompanyShare).Select(c => new LabelContentPair(new ColorLabelPair(c.CompanyName, c.CompanyColor), $"{c.CompanyShare}%")).ToArray();

            PieGraphModel model = new(SerializablePieGraphModel.PieType.Regular, state.Licensees.Select(c => new PieGraphModel.PieItem(c.CompanyName, c.CompanyShare, c.CompanyColor)).ToArray())
            {
                HideLabels = true
            };

            _pieChartRenderer.InitPieGraph(model, false, false);

            foreach (ILabelPair companyShare in companyShares)
            {
                LabeledSymbol item = _companyItemPool.Get().Init(companyShare);

                // Moving each row to the end makes sibling order follow the sorted order, even for
                // rows taken back from the pool.
                item.RectTr.SetAsLastSibling();
                item.gameObject.SetActive(true);

                _activeCompanyItems.Add(item);
            }

            // Rebuilds the layout now so the popup size matches the new number of rows.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        private void SetHasData(bool hasData)
        {
            _noDataText.gameObject.SetActive(!hasData);
            _labeledSourceDropdown.gameObject.SetActive(hasData);
            _pieChartRenderer.gameObject.SetActive(hasData);
            _companyLayout.gameObject.SetActive(hasData);

            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        private void Clear()
        {
            // Goes back to the first source without firing the listener, so no redraw runs before
            // _shares is replaced.
            _labeledSourceDropdown.DropdownTmp.SetValueWithoutNotify(0);
            _activeCompanyItems.ReturnToPoolAndClear(_companyItemPool);
        }
    }
}
