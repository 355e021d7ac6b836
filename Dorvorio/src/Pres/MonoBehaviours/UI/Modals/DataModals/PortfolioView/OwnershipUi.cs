/*
 * Shows licensee ownership shares for one or more assets and lets the user pick a data source and
 * a multi-selection of companies. InitShares groups LicenseesState records by asset name, collects
 * the sources that have data, fills the dropdown and sets Source. Source's OnChanged handler,
 * RefreshSource, rebuilds the company list and the missing-data summary, and builds a pie chart
 * only when exactly one asset is loaded. Selection changes schedule a next-frame refresh that
 * updates the select-all and select-none buttons and each share's IsActive flag. Settings passed
 * to ApplySettings before shares exist are kept in _pendingSettings and replayed by InitShares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace.Interactions;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Startup;
using static Dorvorio.Pres.Utils.GameObjectExtensions;
using static Dorvorio.Pres.Utils.RectTransformExtensions;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
	public class OwnershipUi : MonoBehaviour
	{
		[SerializeField] private TMP_Text _ownershipHeader;

		[SerializeField] private TMP_Dropdown _selectSourceDropdown;

		[SerializeField] private WMG_GraphRenderer _licenseesGraph;
		
		[Space, SerializeField] private RectTransform _selectionControlContainer;
		[SerializeField] private Button _selectAllButton;
		[SerializeField] private Button _selectNoneButton;
		
		[Space, SerializeField] private ScrollRect _licenceesSelectionScrollRect;
		[SerializeField] private ColoredListSelectionInput _licenseesSelection;
		
		[SerializeField] private TMP_Text _fieldSummaryText;
		
		[SerializeField] private RectTransform _pieChartContainer;
		
		[SerializeField] private Image _licenceeChartFillCover;

		public ColoredListSelectionInput LicenseeSelectionInput => _licenseesSelection;
		
		public bool HasCompanyOptions => _licenseesSelection.HasItems;

		/// <summary>
		/// Company names parsed from the current layout labels by GetCompanyNameReference; an empty
		/// array when the layout has no items.
		/// </summary>
		public string[] AvailableCompanies => _licenseesSelection.LayoutItems?.Select(GetCompanyNameReference).ToArray() ?? Array.Empty<string>();

		public string[] SelectedCompanies => GetSelectedCompanies();

		public readonly StringWatchable Source = new StringWatchable();

		/// <summary>
		/// Keyed by AssetName. One key means single view, with exact percentages and a pie chart;
		/// more keys mean percentage ranges across assets.
		/// </summary>
		private readonly Dictionary<string, LicenseesState[]> _sharesByAsset = new Dictionary<string, LicenseesState[]>();
		
		/// <summary>
		/// One list per available source, created in InitShares, filled from the current selection
		/// in RefreshSource and emptied by ClearSavedSelection.
		/// </summary>
		private Dictionary<string, List<ColorLabelPair>> _savedSelection = new Dictionary<string, List<ColorLabelPair>>();

		private readonly List<string> _cache = new List<string>();

		private string[] _availableSources;
		
		/// <summary>
		/// Set by InitShares so the next RefreshShareInput selects every company instead of keeping
		/// only the previously selected ones; cleared after that one layout.
		/// </summary>
		private bool _resetSelection;

		/// <summary>
		/// Starts true and is switched off by Clear; it gates the saved-selection write in
		/// RefreshSource.
		/// </summary>
		private bool _saveSelection = true;

		private OwnershipSettings _pendingSettings;
		
		private readonly List<string> _fieldSummaryCache = new List<string>();

		private List<string> _companiesCache = new List<string>();

		private bool HasShares => _sharesByAsset.Count > 0;

		private bool SingleView => _sharesByAsset.Count == 1;

		private LicenseesState[] SingleAssetShares => _sharesByAsset.Values.FirstOrDefault();
		
		public string[] GetSelectedCompanies()
		{
			_cache.Clear();

			if (_licenseesSelection.Selection == null)
				return Array.Empty<string>();

			var items = AvailableCompanies;

			foreach (var pair in _licenseesSelection.SelectionSorted)
			{
				// A label is matched by substring, so the first available company name contained
				// in the label wins.
				var matching = items.FirstOrDefault(c => pair.Label.Contains(c));
				if (!matching.IsNullOrEmpty())
					_cache.Add(matching);
			}

			return _cache.ToArray();
		}

		public void Init()
		{
			_selectSourceDropdown.ClearOptions();
			// The dropdown index goes straight into _availableSources, so the options must stay in
			// that array's order, as SetOptions in InitShares keeps them.
			_selectSourceDropdown.onValueChanged.AddListener(index => Source.Value = _availableSources[index]);
			Source.OnChanged += RefreshSource;

			_licenseesSelection.SetSelectionType(SelectionType.Multiple);
			// A selection change only schedules a refresh; the buttons and share flags update in
			// RefreshSelectionControlsInteractivity.
			_licenseesSelection.OnSelectionChanged += _ => DirtySelectionControlsInteractivity();
			
			_selectNoneButton.onClick.AddListener(_licenseesSelection.ClearSelection);
			_selectAllButton.onClick.AddListener(() => _licenseesSelection.SetSelected(_licenseesSelection.LayoutItems, true));
			
			SetTheme(ApplicationSettings.Theme.UiStyle);
		}
		
		public void SetTheme(IUiStyle style)
		{
			_selectSourceDropdown.StyleDropdown(style);
			_ownershipHeader.StyleText(TextType.Regular);
			_licenseesGraph.SetTheme(style);
			
			_selectNoneButton.StyleButton(style, SelectableStyle.Dark, true);
			_selectAllButton.StyleButton(style, SelectableStyle.Dark, true);
			
			_licenceesSelectionScrollRect.StyleScrollRect(style);
			_licenseesSelection.SetTheme(style);

			_licenceeChartFillCover.color = style.UiMedium;
			
			_fieldSummaryText.StyleText(TextType.SmallLabel);
			_fieldSummaryText.SetAlpha(0.8f);
		}

		public void InitShares(LicenseesState[] shares)
		{
			_resetSelection = true;
			_sharesByAsset.Clear();

			if (shares.HasContent())
			{
				// Example: records A/src1, A/src2 and B/src1 give A two records and B one, so
				// SingleView is false.
				foreach (var asset in shares.Select(s => s.AssetName).Distinct())
				{
					_sharesByAsset.Add(asset, shares.Where(s => s.AssetName == asset).ToArray());
				}
			}
			
			// Only records whose HasData is set supply sources; the result is null when shares is
			// null, which the later null-aware checks allow for.
			_availableSources = shares?.Where(s => s.HasData)
									   .Select(x => x.Source)
									   .Where(s => !s.IsNullOrEmpty())
									   .Distinct()
									   .ToArray();

			var hasSources = _availableSources.HasContent();
			
			if (hasSources)
				_selectSourceDropdown.SetOptions(_availableSources.ToList());

			_selectSourceDropdown.SetValueWithoutNotify(0);
			// The dropdown is left at index 0 and is usable only when there is more than one
			// source to choose from.
			_selectSourceDropdown.interactable = hasSources && _availableSources.Length > 1;

			// Falls back to an empty string when there are no sources.
			Source.Value = _availableSources?.FirstOrDefault() ?? string.Empty;
			
			_savedSelection.Clear();
			
			if (hasSources)
			{
				foreach (var source in _availableSources)
					_savedSelection.Add(source, new List<ColorLabelPair>());
				
				SetSingleSharesVisuals(SingleView);	
			}

			ClearSavedSelection();
			
			// Settings that arrived before the shares are applied now that the sources are known.
			// If their source is not among them, ApplySettings returns early and the settings stay
			// pending.
			if (HasPendingSettings)
			{
				ApplySettings(_pendingSettings);
			}
			
			// Called directly so the list, summary and chart are rebuilt for the final source, not
			// only through the Source change event.
			RefreshSource(Source.Value);
		}

		private void RefreshSource(string source)
		{
			_selectSourceDropdown.SetValueWithoutNotify(_availableSources.HasContent() ? _availableSources.IndexOf(source) : 0);
			
			if (_saveSelection && source != null && _savedSelection.TryGetValue(source, out var savedSelection))
				savedSelection.ReplaceAll(_licenseesSelection.SelectionSorted ?? new ColorLabelPair[0]);

			_fieldSummaryCache.Clear();

			// Lists each asset with no record at all for the source. Example: with source X, asset
			// A having an X record and B not, the text reads "Doesn't have ownership data:"
			// followed by "- B".
			foreach (var s in _sharesByAsset)
			{
				if (!s.Value.Where(x => x.Source == source).HasAny())
					_fieldSummaryCache.Add($"- {s.Key}");
			}
			
			_fieldSummaryText.text = _fieldSummaryCache.HasContent() ? $"Doesn't have ownership data:\n{string.Join("\n", _fieldSummaryCache)}" : string.Empty;
			_fieldSummaryCache.Clear();
			
			RefreshShareInput();

			// The pie chart is built only in single-asset mode.
			if (SingleView)
				InitGraph();
			
			RefreshSelectedShares();
		}
		
		void RefreshShareInput()
		{
			if (!HasShares)
				return;
			
			_companiesCache.Clear();
			
			IEnumerable<ColorLabelPair> LayoutValues()
			{
				// Single view: labels read "share%\nname", sorted by name ascending, while
				// _companiesCache receives the names in descending order.
				if (SingleView)
				{
					var activeShareState = SingleAssetShares.FirstOrDefault(s => s.Source == Source.Value);
					foreach (var item in OrderedShares(activeShareState.Licensees))
						_companiesCache.Add(item.CompanyName);

					return OrderedShares(activeShareState.Licensees).OrderBy(c => c.CompanyName)
						.Select(s => new ColorLabelPair($"{s.CompanyShare}%\n{s.CompanyName}", s.CompanyColor));
				}

				else
				{
					// Multi-asset view: only records for the current source that have data take
					// part.
					var sharesByAssets = _sharesByAsset.Values.SelectMany(s => s).Where(s => s.Source == Source.Value && s.HasData.Value)
													   .Select(s => s.Licensees).ToArray();

					return sharesByAssets.SelectMany(s => s).Select(ss => ss.CompanyName).OrderBy(c => c).Distinct()
										 .Select(companyName =>
										 {
											 var min = float.PositiveInfinity;
											 var max = float.NegativeInfinity;
											 
											 var color = Color.clear;

											 // A company missing from any asset starts its minimum
											 // at 0. Example: 30% in asset A and absent from B
											 // gives "0% - 30%"; 25% in both gives "25%". The
											 // color comes from the last asset that lists the
											 // company.
											 if (!sharesByAssets.All(s => s.HasAny(ls => ls.CompanyName == companyName)))
											 {
												 min = 0;
											 }
											 
											 foreach (var assetsShares in sharesByAssets)
											 {
												 foreach (var share in assetsShares.Where(s => s.CompanyName == companyName))
												 {
													 min = Mathf.Min(share.CompanyShare, min);
													 max = Mathf.Max(share.CompanyShare, max);
													 color = share.CompanyColor;
												 }
											 }

											 // A tolerance guards against float rounding when
											 // deciding whether to show one value or a range.
											 if (Math.Abs(min - max) < 0.00001f)
												 return new ColorLabelPair($"{min}%\n{companyName}", color);
											 
											 return new ColorLabelPair($"{min}% - {max}%\n{companyName}", color);
										 });
				}
			}

			
			
			var layoutValues = LayoutValues().ToArray();
			var companies = layoutValues.Select(GetCompanyNameReference).ToArray();
			
			var selectedCompanies = SelectedCompanies;
			// Previously selected companies are kept by name across the rebuild; on a reset every
			// new item is selected instead.
			var keepCompanies = companies.Where(c => selectedCompanies.Contains(c)).ToArray();

			var shownValues = layoutValues.Where(c => keepCompanies.Contains(GetCompanyNameReference(c))).ToArray();
			
			_licenseesSelection.SetLayout(layoutValues, _resetSelection ? layoutValues : shownValues);
			
			// Moves the summary text after its parent's other children.
			_fieldSummaryText.rectTransform.SetAsLastSibling();

			_resetSelection = false;
		}

		/// <summary>
		/// Sorts by company name descending; a null input becomes an empty sequence.
		/// </summary>
		private IEnumerable<LicenseeShareState> OrderedShares(IEnumerable<LicenseeShareState> shares)
		{
			IEnumerable<LicenseeShareState> res = shares?.OrderByDescending(s => s.CompanyName);
			return res ?? Array.Empty<LicenseeShareState>();
		}
		
		void InitGraph()
		{
			// The null-conditional yields no licensees when there is no record for the source, and
			// OrderedShares turns that into an empty pie.
			var shareStates = SingleAssetShares.FirstOrDefault(s => s.Source == Source.Value)?.Licensees;
			
			var orderedShares = OrderedShares(shareStates).ToArray();
			var plotModel = GetPlotModel(orderedShares);
			
			_licenseesGraph.InitPieGraph(plotModel, true, false);


			if (_licenseesGraph.PieGraph != null)
			{
				// Set only after InitPieGraph, and only when it produced a pie graph.
				_licenseesGraph.PieGraph.pieModeDegreeOffset = 180;
			}
		}

		private PieGraphModel GetPlotModel(LicenseeShareState[] shares)
		{
			var items = new PieGraphModel.PieItem[shares.Length];
			
			for (int i = 0; i < shares.Length; i++)
			{
				var state = shares[i];
				items[i] = new PieGraphModel.PieItem(state.CompanyName, state.CompanyShare, state.CompanyColor);
			}

			return new PieGraphModel(SerializablePieGraphModel.PieType.Pie, items) { HideLabels = true };
		}
		
		private void SetSingleSharesVisuals(bool singleShares)
		{
			if (!HasShares)
				return;
			
			_pieChartContainer.gameObject.SetActive(singleShares);
			// Single view pushes the controls down (-168, and -188 for the list) to make room for
			// the pie chart; otherwise they sit at -40 and -60. The list stays 20 below the
			// controls in both modes.
			_selectionControlContainer.SetOffsetMaxY(singleShares ? -168 : -40);
			_selectionControlContainer.SetDeltaHeight(16);
			_licenceesSelectionScrollRect.RectTr().SetOffsetMaxY(singleShares ? -188 : -60);
		}

		private void DirtySelectionControlsInteractivity()
		{
			InputHandler.Instance.CallNextFrameId(nameof(OwnershipUi)+ "_RefreshSelectionControlsInteractivity", RefreshSelectionControlsInteractivity);
		}

		private void RefreshSelectionControlsInteractivity()
		{
			// Select none is usable only with something selected, and select all only while some
			// item is unselected.
			_selectNoneButton.interactable = _licenseesSelection.SelectionCount != 0;
			_selectAllButton.interactable = _licenseesSelection.SelectionCount < _licenseesSelection.ItemCount;

			RefreshSelectedShares();
		}

		public void SetActive(bool active)
		{
			// Toggles the parent object, not this component's own object.
			transform.parent.gameObject.SetActive(active);
		}

		/// <summary>
		/// "40%\nAcme" gives "Acme"; a label without a newline is returned whole, and only the
		/// second line is used.
		/// </summary>
		private string GetCompanyNameReference(ColorLabelPair colorLabel)
		{
			if (colorLabel.Label.Contains("\n"))
			{
				return colorLabel.Label.Split('\n')[1];
			}
			return colorLabel.Label;
		}

		private void RefreshSelectedShares()
		{
			foreach (var asset in _sharesByAsset)
			{
				foreach (var licenseesState in asset.Value)
				{
					var isSourceSelected = licenseesState.Source == Source.Value;

					foreach (var share in licenseesState.Licensees)
					{
						// A share is active only when its record belongs to the current source and
						// its company is among the selected companies.
						share.IsActive.Value = isSourceSelected && SelectedCompanies.HasContent() && SelectedCompanies.Contains(share.CompanyName);
					}
				}
			}
		}
		
		private bool HasPendingSettings => _pendingSettings != null;

		/// <summary>
		/// Stores the settings first and clears them only after a successful apply, so early calls
		/// are replayed later. The new selection is read from LayoutItems after the Source change
		/// has rebuilt the layout, and companies are matched by name.
		/// </summary>
		public void ApplySettings(OwnershipSettings settings)
		{
			_pendingSettings = settings;
			
			if (settings == null)
				return;
			
			if (_availableSources == null || !_availableSources.Contains(settings.SelectedSource))
				return;
			
			_selectSourceDropdown.SetValueWithoutNotify(_availableSources.IndexOf(settings.SelectedSource));
			Source.Value = settings.SelectedSource;

			IEnumerable<ColorLabelPair> NewSelection()
			{
				foreach (var value in _licenseesSelection.LayoutItems)
				{
					if (settings.SelectedCompanies != null && settings.SelectedCompanies.Contains(GetCompanyNameReference(value)))
						yield return value;
				}
			}

			_licenseesSelection.SetSelected(NewSelection());
			
			_pendingSettings = null;
		}

		private void ClearSavedSelection()
		{
			foreach (var source in _savedSelection.Values)
				source.Clear();
		}

		public void Clear()
		{
			// Nothing in this class sets this back to true, so selections are no longer saved per
			// source after a Clear.
			_saveSelection = false;

			_licenseesSelection.Clear();
			_selectSourceDropdown.ClearOptions();
			
			ClearSavedSelection();
		}
	}
}
