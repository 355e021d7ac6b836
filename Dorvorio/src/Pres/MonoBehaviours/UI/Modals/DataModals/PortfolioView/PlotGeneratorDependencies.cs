/*
 * Bundles every input a plot generator needs into a single object: assets, profile sets and active
 * profiles, the tab, stacking and grouping choices, unit, plot type selections, ownership filters,
 * colours and year range. Three delegates let the caller supply ownership fractions, render types
 * and plot directions without the generator depending on the code that computes them. The
 * constructor only assigns fields. Arrays and delegates are stored by reference, so later changes
 * the caller makes to those arrays are visible through this object.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

public class PlotGeneratorDependencies
{
			public AssetData[] Assets;

			public ProfileSetState[] ProfileSets;

			public ProfileState[] ActiveProfiles;

			public TabType CurrentTab;

			public DataStackingType StackingType;

			public StackGroups StackGroups;

			public HcUnit HcUnit;

			public string[] AvailablePlotTypes;

			public string[] SelectedPlotTypes;

			public string OwnershipSource;

			public string[] SelectedCompanies;

			public bool IncludeUnlicensed;

			/// <summary>
			/// Its string[] and bool parameters have the same types as SelectedCompanies and
			/// IncludeUnlicensed. It returns the fraction as a float.
			/// </summary>
			public Func<AssetData, string[], bool, float> GetAssetOwnershipFraction;

			public Func<string, GraphPlotType> GetPlotRenderType;

			public Func<string, PlotDirection> GetPlotDirection;

			public string[] ActiveResourceClassGroups;

			public Color SummaryColor;

			public FloatRange RnrReferenceYearRange;

			/// <summary>
			/// Each parameter maps one-to-one onto the field of the same name, with no validation
			/// or copying.
			/// </summary>
			public PlotGeneratorDependencies(AssetData[] assets, ProfileSetState[] profileSets, ProfileState[] activeProfiles, TabType currentTab, DataStackingType stackingType, StackGroups stackGroups, HcUnit hcUnit, string[] availablePlotTypes, string[] selectedPlotTypes, string ownershipSource, string[] selectedCompanies, bool includeUnlicensed, Func<AssetData, string[], bool, float> getAssetOwnershipFraction, Func<string, GraphPlotType> getPlotRenderType, Func<string, PlotDirection> getPlotDirection, string[] activeResourceClassGroups, Color summaryColor, FloatRange rnrReferenceYearRange)
			{
						Assets = assets;
						ProfileSets = profileSets;
						ActiveProfiles = activeProfiles;
						CurrentTab = currentTab;
						StackingType = stackingType;
						StackGroups = stackGroups;
						HcUnit = hcUnit;
						AvailablePlotTypes = availablePlotTypes;
						SelectedPlotTypes = selectedPlotTypes;
						OwnershipSource = ownershipSource;
						SelectedCompanies = selectedCompanies;
						IncludeUnlicensed = includeUnlicensed;
						GetAssetOwnershipFraction = getAssetOwnershipFraction;
						GetPlotRenderType = getPlotRenderType;
						GetPlotDirection = getPlotDirection;
						ActiveResourceClassGroups = activeResourceClassGroups;
						SummaryColor = summaryColor;
						RnrReferenceYearRange = rnrReferenceYearRange;
			}
}
