/*
 * Turns the asset, profile and ownership data held in a PlotGeneratorDependencies snapshot into
 * arrays of TickStack for AxisPlotRenderer. RefreshDependencies stores the snapshot and
 * GetPlotModels reads it. GetPlotModels picks a builder by the current tab, by whether profile
 * sets are compared side by side, and by whether series are stacked per company, profile/phase or
 * asset. Company views add each licensee's share of matching active profiles into a year-indexed
 * accumulator, asset views merge same-named series per asset, and profile views reuse or copy each
 * profile's stored models. The reserves-and-resources tab reduces each series to one reference
 * value per resource class group, placed at that group's index on the x axis, and two list fields
 * serve as scratch space that builders copy out with ToArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Utils.Collections;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class PortfolioViewPlotModels
    {
        /// <summary>
        /// Snapshot that every builder reads. Only RefreshDependencies sets it, so GetPlotModels
        /// must not run before the first refresh.
        /// </summary>
        private PlotGeneratorDependencies _dep;
        /// <summary>
        /// Scratch list for the profile-set builders. It is cleared at the start of each profile
        /// set and copied with ToArray into that set's TickStack, so the next Clear does not change
        /// an earlier stack.
        /// </summary>
        private readonly List<AxisGraphModel> _combinedProfileSetsCache = new();
        /// <summary>
        /// Year accumulator for GetCompanyPlotDataSummed: one Vector2 per year, with x the year and
        /// y the running total. Each call clears and refills it, and GetYearIndexFromPointsCache
        /// looks years up in it.
        /// </summary>
        private readonly List<Vector2> _pointsCache = new();
        
        /// <summary>
        /// Replaces the snapshot as a whole. Nothing is recomputed here; the next GetPlotModels
        /// call builds from the new values.
        /// </summary>
        public void RefreshDependencies(PlotGeneratorDependencies dependencies)
        {
            _dep = dependencies;
        }
        
        public AxisPlotRenderer.TickStack[] GetPlotModels()
        {
            // The reserves-and-resources tab has its own dispatch. It produces reference values
            // per resource class group rather than yearly series.
            if (_dep.CurrentTab == TabType.ReservesAndResources)
                return GetRnrPlotData();
            
            switch (_dep.StackGroups)
            {
                case StackGroups.StackAll:
                    switch (_dep.StackingType)
                    {
                        case DataStackingType.Company:
                            return GetCompanyPlotData();
                        // Profile and Phase stacking share one path here: both plot each profile's
                        // own models.
                        case DataStackingType.Profile:
                        case DataStackingType.Phase:
                            return GetProfilePlotData();
                        case DataStackingType.Asset:
                            return GetAssetsPlotDataSummed();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                
                case StackGroups.CompareProfileSets:
                    switch (_dep.StackingType)
                    {
                        case DataStackingType.Company:
                            return GetProfileSetsByCompaniesPlotData();
                        case DataStackingType.Profile:
                        case DataStackingType.Phase:
                            return GetProfileSetsByProfilesPlotData();
                        case DataStackingType.Asset:
                            return GetProfileSetsByAssetsPlotData();
                        // Unlike the StackAll branch, an unsupported stacking type here logs an
                        // error and returns null instead of throwing, so callers can receive a
                        // null array.
                        default:
                            Debug.LogError($"Stack groups: {_dep.StackGroups} by {_dep.StackingType} is not implemented or not supported");
                            return default;
                    }
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Collects the profile sets that have at least one active profile in at least one asset.
        /// Profiles is keyed by profile set, so a set shared by several assets appears once per
        /// asset. Distinct merges these, and sets whose own Assets list is empty are then dropped.
        /// </summary>
        private ProfileSetState[] GetActiveProfileSetStates()
        {
            return _dep.Assets.SelectMany(a => a.Profiles)
                .Where(p => p.Value.HasContent() && p.Value.HasAny(a => a.IsActive))
                .Select(p => p.Key)
                .Distinct()
                .Where(s => s.Assets.HasContent())
                .ToArray();
        }
        
        private IEnumerable<AxisGraphModel> GetPortfolioProfilePlotData()
        {
            // Assets are walked last to first, and so is each asset's model collection for the
            // current tab. As an iterator, nothing runs until GetProfilePlotData calls ToArray.
            foreach (var asset in _dep.Assets.Reverse())
            {
                var graphsRaw = asset.ProfilePlotModels[_dep.CurrentTab].Values.Reverse().ToArray();
                if (graphsRaw.HasContent())
                {
                    foreach (var model in graphsRaw)
                    {
                        var graphs = GetSummedGraphsOfProfiles(model.Graphs)?.ToArray();
                        // A model whose copied series array is empty is skipped rather than
                        // yielded empty.
                        if (graphs.HasContent())
                        {
                            yield return model.MakeCopyWithNewSeries(graphs);
                        }
                    }
                }
            }
            
            static IEnumerable<AxisGraphModel.SeriesModel> GetSummedGraphsOfProfiles(AxisGraphModel.SeriesModel[] graphsRaw)
            {
                // Copies every point into a new Point with the same position and IsValid flag, and
                // hands MakeCopyWithNewPoints these freshly built arrays. Values are not changed.
                var graphsOfProfile = graphsRaw.Select(cg => cg.MakeCopyWithNewPoints(cg.Points.Select(p => new AxisGraphModel.Point(new Vector2(p.Position.x, p.Position.y)) { IsValid = p.IsValid }).ToArray()));
                return graphsOfProfile.ToArray();
            }
        }
        
        /// <summary>
        /// Maps a year to its slot in _pointsCache. The result only makes sense after
        /// GetCompanyPlotDataSummed has filled the cache for the current year span.
        /// </summary>
        private int GetYearIndexFromPointsCache(int year)
        {
            return GraphTools.GetIndexFromPointsCache(year, _pointsCache);
        }
        
        private AxisPlotRenderer.TickStack[] GetAssetsPlotDataSummed()
        {
            // With no assets, the result is null rather than an empty stack.
            if (_dep.Assets.Length == 0)
                return default;
            
            // Assets are taken last to first, and the output order of the models follows that
            // order.
            var assets = _dep.Assets.Reverse().ToArray();
            var models = new AxisGraphModel[assets.Length];
            for (var i = 0; i < assets.Length; i++)
            {
                var asset = assets[i];
                models[i] = GetAssetPlotDataSummed(asset, _dep.AvailablePlotTypes);
            }
            
            // Assets with no data for the tab, or with no matching plot type, come back null and
            // are dropped here. All remaining models go into one unnamed stack.
            return new[] { new AxisPlotRenderer.TickStack(string.Empty, models.Where(m => m != null && m.HasData).ToArray()) };
        }
        
        /// <summary>
        /// Adds up one company's share of every matching active profile into a yearly series
        /// covering yearFrom through yearTo. It can be limited to one profile set and one resource
        /// class group, and returns null when no point was added.
        /// </summary>
        private AxisGraphModel.SeriesModel GetCompanyPlotDataSummed(TabType tab, string company, int yearFrom, int yearTo, ProfileSetState profileSetRestriction = null, [CanBeNull] string rcGroupRestriction = null)
        {
            // The company named "Unlicensed" is treated as the rest. It collects assets that have
            // no share record for the selected ownership source, counted at full licensee weight.
            var isRest = company == "Unlicensed";
            // Fallback render type when no series matches. Each matched series name overwrites it,
            // so the last match decides the render type and direction of the whole result.
            var plotType = _dep.SelectedPlotTypes.FirstOrDefault();
            _pointsCache.Clear();
            
            var hasAnyData = false;
            // Seeds one zero point per year, inclusive at both ends. For example, 2020 to 2023
            // gives four slots at x 2020, 2021, 2022 and 2023, so every company series has the
            // same x values.
            for (var i = yearFrom; i <= yearTo; i++)
            {
                _pointsCache.Add(new Vector2(i, 0));
            }
            
            // Add up basic plot data
            bool IsValidLicensee(AssetData d, LicenseesState l, LicenseeShareState s)
            {
                // A licensee counts as valid when the asset has share data and the company has an
                // entry for the selected ownership source.
                return d.HasShareData && s != null;
            }
            
            foreach (var asset in _dep.Assets)
            {
                // Assets without share data take part only when unlicensed assets are included.
                if (!asset.HasShareData && !_dep.IncludeUnlicensed)
                    continue;

                var licenseesState = asset.Shares.FirstOrDefault(s => s.Source == _dep.OwnershipSource);
                var licenseeShareState = licenseesState?.Licensees.FirstOrDefault(l => l.CompanyName == company);

                // Here an asset counts as unlicensed when it has no share record for the selected
                // ownership source, even if it has records for other sources.
                var isUnlicensed = licenseesState == null;
                var isValidLicensee = IsValidLicensee(asset, licenseesState, licenseeShareState);

                // && binds tighter than ||. The rest company keeps only unlicensed assets, and any
                // other company keeps only assets where it is a valid licensee.
                if (isRest && !isUnlicensed || !isRest && !isValidLicensee)
                    continue;
                
                // assetShare is the reciprocal of the ownership fraction the dependencies report
                // for the selected companies. For example, 0.8 gives 1.25, scaling the asset up;
                // under float division a fraction of 0 gives infinity.
                var assetShare = 1f / _dep.GetAssetOwnershipFraction(asset, _dep.SelectedCompanies, _dep.IncludeUnlicensed);
                // CompanyShare is a percentage, so 25 becomes 0.25. Only the rest company reaches
                // this line without a valid licensee, and it uses 1.
                var licenseeShareAsset = isValidLicensee ? licenseeShareState.CompanyShare / 100f : 1f;

                foreach (var profile in asset.Profiles)
                {
                    if (profileSetRestriction != null && profile.Key != profileSetRestriction)
                        continue;
                    
                    foreach (var profileState in profile.Value)
                    {
                        if (!profileState.IsActive)
                            continue;
                        // A null or empty group restriction lets every resource class group
                        // through.
                        if (!rcGroupRestriction.IsNullOrEmpty() && rcGroupRestriction != Utility.GetResourceClassGroup(profileState.Profile.ResourceClass))
                            continue;

                        // Profiles with no plot model on the requested tab are skipped.
                        if (!asset.ProfilePlotModels[tab].TryGetValue(profileState, out var plotModel))
                            continue;
                        
                        var modelGraphs = plotModel.Graphs;
                        
                        foreach (var model in modelGraphs)
                        {
                            // Only series whose name is among the selected plot types are added.
                            // Series of every selected type go into the same accumulator.
                            if (!_dep.SelectedPlotTypes.Contains(model.Name))
                                continue;
                            
                            plotType = model.Name;

                            foreach (var point in model.Points)
                            {
                                // X is rounded to the nearest year before lookup, and every point
                                // is added whatever its IsValid flag. Example: y 100 with
                                // assetShare 1.25 and a 25 percent licensee share adds 100 × 1.25
                                // × 0.25 = 31.25 to that year.
                                var modelYear = Mathf.RoundToInt(point.Position.x);
                                var modelIndex = GetYearIndexFromPointsCache(modelYear);
                                var currentY = _pointsCache[modelIndex];
                                var addY = point.Position.y * assetShare * licenseeShareAsset;
                                var newY = currentY.y + addY;
                                _pointsCache[modelIndex] = new Vector2(currentY.x, newY);
                                hasAnyData = true;
                            }
                        }
                    }
                }
            }

            if (!hasAnyData)
                return null;
            
            // ToArray copies the accumulator, so the next call's Clear leaves this series
            // unchanged. The series takes the company's name and licensee colour.
            var newSeries = new AxisGraphModel.SeriesModel(company, ColorTools.ToUnityColor(Singleton<ColorManager>.Instance.GetLicenceeColor(company)), _pointsCache.ToArray())
            {
                PlotType = _dep.GetPlotRenderType(plotType),
                OverridePlotDirection = _dep.GetPlotDirection(plotType),
            };
            return newSeries;
        }
        
        private AxisPlotRenderer.TickStack[] GetCompanyPlotData()
        {
            // Create graphModel of each licensee
            var ys = _dep.ActiveProfiles.SelectMany(p => new[] { p.YearRange.From, p.YearRange.To }).Distinct().ToArray();
            // With no active profiles there is no year span, and the result is null.
            if (!ys.HasContent())
                return null;
            
            // The span runs from the earliest start to the latest end of all active profiles. For
            // example, ranges 2020–2030 and 2025–2040 give 2020 to 2040.
            var yearFrom = ys.Min();
            var yearTo = ys.Max();

            IEnumerable<AxisGraphModel.SeriesModel> GetSummedGraphs()
            {
                // Selected companies are walked last to first. Companies with no contribution are
                // skipped, so the single model can end up with no series at all.
                foreach (var company in _dep.SelectedCompanies.Reverse())
                {
                    var model = GetCompanyPlotDataSummed(_dep.CurrentTab, company, yearFrom, yearTo);
                    if (model == null)
                        continue;

                    yield return model;
                }
            }
            
            var graphsAll = GetSummedGraphs().ToArray();
            // All company series share one model, placed in one unnamed stack.
            var graphModelAll = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, graphsAll);
            
            return new[] { new AxisPlotRenderer.TickStack(string.Empty, new [] { graphModelAll }) };
        }
        
        private AxisPlotRenderer.TickStack[] GetProfilePlotData()
        {
            // ToArray forces the lazy profile iterator to run here.
            return new[] { new AxisPlotRenderer.TickStack(string.Empty, GetPortfolioProfilePlotData().ToArray()) };
        }
        
        private AxisGraphModel GetAssetPlotDataSummed(AssetData assetData, string[] availablePlotTypes, ProfileSetState profileSetRestriction = null, string rcGroupRestriction = null)
        {
            // The reserves-and-resources tab has no yearly series of its own, so its values are
            // read from the Production tab.
            var sourceTab = _dep.CurrentTab == TabType.ReservesAndResources ? TabType.Production : _dep.CurrentTab;
            // Assets without data for that tab give null.
            if (!assetData.HasData(sourceTab))
                return null;
            
            // Keeps active profiles in the given set and resource class group. Null restrictions
            // let everything through.
            var profiles = assetData.Profiles
                .Where(p => profileSetRestriction == null || p.Key == profileSetRestriction)
                .SelectMany(p => p.Value)
                .Where(p => p.IsActive && (rcGroupRestriction.IsNullOrEmpty() || Utility.GetResourceClassGroup(p.Profile.ResourceClass) == rcGroupRestriction)).ToArray();
            
            IEnumerable<AxisGraphModel.SeriesModel> GetSeriesGraphs()
            {
                // Produces one merged series per available plot type, in the order of
                // availablePlotTypes. Types with no series in any kept profile are left out.
                foreach (var type in availablePlotTypes)
                {
                    var graphs = profiles
                        .Select(p => assetData.ProfilePlotModels[sourceTab].GetValueOrDefault(p))
                        .Where(m => m != null)
                        .SelectMany(m => m.Graphs)
                        .Where(g => g.Name == type).ToArray();

                    if (graphs.HasContent())
                    {
                        // The merged series takes the colour of the first matching series.
                        var mergedSeries = GraphTools.CombineModels(type, graphs.GetFirst().Color, graphs);
                        yield return mergedSeries;
                    }
                }
            }
                
            var seriesGraphs = GetSeriesGraphs().ToArray();

            if (!seriesGraphs.HasContent())
                return null;
            
            // The model is named after the asset, so each asset is its own labelled model in the
            // stack.
            var model = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, seriesGraphs)
            {
                Name = assetData.Asset.Name,
            };
            return model;
        }
        
        /// <summary>
        /// Builds one stack per active profile set, named after the set. Each stack holds the
        /// stored models themselves, not copies, for every profile of that set across all assets,
        /// last asset first.
        /// </summary>
        private AxisPlotRenderer.TickStack[] GetProfileSetsByProfilesPlotData()
        {
            if (_dep.Assets.Length == 0 || !_dep.ProfileSets.HasContent())
                return default;
            
            var activeProfileSets = GetActiveProfileSetStates();
            var stacks = new AxisPlotRenderer.TickStack[activeProfileSets.Length];

            for (var i = 0; i < activeProfileSets.Length; i++)
            {
                var profileSet = activeProfileSets[i];
                
                // Cleared for each set; the ToArray below takes a snapshot before the next set
                // reuses the list.
                _combinedProfileSetsCache.Clear();
                foreach (var asset in _dep.Assets.Reverse())
                {
                    if (asset.Profiles.TryGetValue(profileSet, out var profiles))
                    {
                        foreach (var p in profiles)
                        {
                            // No IsActive filter applies here: any profile of the set with a model
                            // for the tab is included.
                            if (asset.ProfilePlotModels[_dep.CurrentTab].TryGetValue(p, out var m))
                                _combinedProfileSetsCache.Add(m);
                        }
                    }
                }
                
                stacks[i] = new AxisPlotRenderer.TickStack(profileSet.Set.Name, _combinedProfileSetsCache.ToArray());
            }
            
            // A stack is kept only if it has models and every one of them has data. A single empty
            // model drops the whole set.
            return stacks.Where(s => s.SubStacks.HasContent() && s.SubStacks.All(m => m != null && m.HasData)).ToArray();
        }
        
        private AxisPlotRenderer.TickStack[] GetProfileSetsByAssetsPlotData()
        {
            if (_dep.Assets.Length == 0 || !_dep.ProfileSets.HasContent())
                return default;
            
            var activeProfileSets = GetActiveProfileSetStates();
            var stacks = new AxisPlotRenderer.TickStack[activeProfileSets.Length];

            _combinedProfileSetsCache.Clear();
            for (var i = 0; i < activeProfileSets.Length; i++)
            {
                var profileSet = activeProfileSets[i];
                // For each set, each asset contributes one summed model limited to that set, and
                // assets with nothing in it are dropped.
                var profileModels = _dep.Assets
                    .Reverse()
                    .Select(asset => GetAssetPlotDataSummed(asset, _dep.AvailablePlotTypes, profileSet))
                    .Where(m => m != null)
                    .ToArray();
                
                // Sets with no contributing asset become null slots, which the filter below
                // removes.
                stacks[i] = profileModels.HasContent() ? new AxisPlotRenderer.TickStack(profileSet.Set.Name, profileModels) : null;
            }
            
            return stacks.Where(s => s != null && s.SubStacks.HasContent() && s.SubStacks.All(m => m != null && m.HasData)).ToArray();
        }
        
        private AxisPlotRenderer.TickStack[] GetProfileSetsByCompaniesPlotData()
        {
            if (_dep.Assets.Length == 0 || !_dep.ProfileSets.HasContent())
                return null;

            var activeProfileSets = GetActiveProfileSetStates();
            var stacks = new AxisPlotRenderer.TickStack[activeProfileSets.Length];
            
            // The year span is computed once for all sets, so every set's company series share the
            // same x values.
            var ys = _dep.ActiveProfiles.SelectMany(p => new[] { p.YearRange.From, p.YearRange.To }).Distinct().ToArray();
            if (!ys.HasContent())
                return null;
            
            var yearFrom = ys.Min();
            var yearTo = ys.Max();
            
            for (var i = 0; i < activeProfileSets.Length; i++)
            {
                var profileSetState = activeProfileSets[i];
                // Declared inside the loop, so it captures this iteration's set. ToArray runs it
                // before the next iteration starts.
                IEnumerable<AxisGraphModel.SeriesModel> GetSummedGraphs()
                {
                    foreach (var company in _dep.SelectedCompanies.Reverse())
                    {
                        var model = GetCompanyPlotDataSummed(_dep.CurrentTab, company, yearFrom, yearTo, profileSetState);
                        if (model == null)
                            continue;

                        yield return model;
                    }
                }
                var graphs = GetSummedGraphs().ToArray();
                var graphModel = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, graphs);

                // Stacks are not filtered, so a set with no company data still yields a stack
                // whose model has no series.
                stacks[i] = new AxisPlotRenderer.TickStack(profileSetState.Set.Name, new[] { graphModel });
            }
            
            return stacks.ToArray();
        }
        
        private AxisPlotRenderer.TickStack[] GetRnrPlotData()
        {
            // Every builder below places one point per series at x equal to the group's index in
            // rcGroups. For example, the third group sits at x 2, so groups occupy separate
            // positions along x.
            var rcGroups = _dep.ActiveResourceClassGroups;
            // When HcUnit has underlying value 0, sums are multiplied by 365.25 / 1000 = 0.36525.
            // Otherwise they are left unchanged.
            var unitConv = (int)_dep.HcUnit == 0 ? 365.25f / 1000f : 1f;

            // Adds up y over valid points whose x lies in the reference year range, then applies
            // unitConv. Example: valid in-range points 10 and 20, plus 30 outside the range, give
            // 30 × 0.36525 = 10.9575 when the factor is 0.36525.
            float GetReferenceValue(AxisGraphModel.SeriesModel graph)
            {
                var pointSums = 0f;
                foreach (var p in graph.Points)
                {
                    if (!p.IsValid || !_dep.RnrReferenceYearRange.Includes(p.Position.x))
                        continue;
                    pointSums += p.Position.y;
                }

                return pointSums * unitConv;
            }

            // For each asset, merges its active profiles in one group (and optional set) into one
            // model through the Production tab. Each merged series is then reduced to a single
            // reference point; assets without a model are skipped, and models are named after the
            // asset.
            AxisGraphModel[] GetAssetModelsPerRcGroup(string rcGroup, int rcGroupIndex, ProfileSetState profileSetRestriction = null)
            {
                IEnumerable<AxisGraphModel> GetAssetModels()
                {
                    foreach (var asset in _dep.Assets)
                    {
                        var model = GetAssetPlotDataSummed(asset, _dep.AvailablePlotTypes, profileSetRestriction, rcGroup);
                        var graphsModeled = model?.Graphs
                            .Select(g => new AxisGraphModel.SeriesModel(g.Name, g.Color, new[] { new Vector2(rcGroupIndex, GetReferenceValue(g)) }))
                            .ToArray();

                        if (!graphsModeled.HasContent())
                            continue;

                        yield return new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, graphsModeled) { Name = asset.Asset.Name };
                    }
                }

                return GetAssetModels().ToArray();
            }

            // Gives one model per profile state in the group, read directly from the Production
            // tab. IsActive is not checked on this path, unlike the asset path.
            AxisGraphModel[] GetProfileModelsPerRcGroup(string rcGroup, int rcGroupIndex, ProfileSetState profileSetRestriction = null)
            {
                IEnumerable<AxisGraphModel> GetProfileModels()
                {
                    foreach (var asset in _dep.Assets)
                    {
                        foreach (var pSet in asset.Profiles)
                        {
                            if (profileSetRestriction != null && pSet.Key != profileSetRestriction)
                                continue;

                            foreach (var profileState in pSet.Value)
                            {
                                if (Utility.GetResourceClassGroup(profileState.Profile.ResourceClass) != rcGroup)
                                    continue;

                                // Assets with no Production models, and profiles without one, are
                                // skipped.
                                if (!asset.ProfilePlotModels.TryGetValue(TabType.Production, out var modelsPerProfile))
                                    continue;

                                if (!modelsPerProfile.TryGetValue(profileState, out var plotModel))
                                    continue;

                                var graphsModeled = plotModel.Graphs.Select(g =>
                                {
                                    var referenceIntegral = GetReferenceValue(g);
                                    var referencePoint = new Vector2(rcGroupIndex, referenceIntegral);
                                    return new AxisGraphModel.SeriesModel(g.Name, g.Color, new[] { referencePoint });
                                }).ToArray();

                                // Named after the profile, so each profile appears as its own
                                // labelled model.
                                if (graphsModeled.HasContent())
                                    yield return new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, graphsModeled) { Name = profileState.Profile.Name };
                            }
                        }
                    }
                }

                return GetProfileModels().ToArray();
            }

            // Returns a single model holding one point per company that has data in this group.
            // Each company's yearly series over the span is reduced to its reference value.
            AxisGraphModel[] GetCompanyModelsPerRcGroup(int yearFrom, int yearTo, string rcGroup, int rcGroupIndex, ProfileSetState profileSetRestriction = null)
            {
                IEnumerable<AxisGraphModel.SeriesModel> GetSummedGraphs()
                {
                    foreach (var company in _dep.SelectedCompanies.Reverse())
                    {
                        // Always reads the Production tab, restricted to this group and the
                        // optional set.
                        var modelPointsAdded = GetCompanyPlotDataSummed(TabType.Production, company, yearFrom, yearTo, profileSetRestriction, rcGroup);
                        if (modelPointsAdded == null || !modelPointsAdded.Points.HasContent())
                            continue;

                        var modelSum = GetReferenceValue(modelPointsAdded);
                        // The series is copied with its yearly points replaced by the single
                        // reference point at the group's x.
                        yield return modelPointsAdded.MakeCopyWithNewPoints(new[] { new AxisGraphModel.Point(rcGroupIndex, modelSum) });
                    }
                }

                var graphModel = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, GetSummedGraphs().ToArray());
                return new[] { graphModel };
            }

            AxisPlotRenderer.TickStack[] GetCompaniesPerRcGroupPlotData()
            {
                // Uses the same span rule as the yearly company view. Without active profiles the
                // result is null.
                var ys = _dep.ActiveProfiles.SelectMany(p => new[] { p.YearRange.From, p.YearRange.To }).Distinct().ToArray();
                if (!ys.HasContent())
                    return default;

                var yearFrom = ys.Min();
                var yearTo = ys.Max();

                IEnumerable<AxisGraphModel> GetCompanyModelsOfAllRcGroups()
                {
                    // Produces one company model per group in rcGroups order, all placed in one
                    // unnamed stack.
                    for (var rcGroupIndex = 0; rcGroupIndex < rcGroups.Length; rcGroupIndex++)
                    {
                        var rcGroup = rcGroups[rcGroupIndex];
                        foreach (var model in GetCompanyModelsPerRcGroup(yearFrom, yearTo, rcGroup, rcGroupIndex))
                            yield return model;
                    }
                }

                return new[] { new AxisPlotRenderer.TickStack(string.Empty, GetCompanyModelsOfAllRcGroups().ToArray()) };
            }

            AxisPlotRenderer.TickStack[] GetProfilesPerRcGroupPlotData()
            {
                IEnumerable<AxisGraphModel> GetProfileModelsOfAllRcGroups()
                {
                    for (var rcGroupIndex = 0; rcGroupIndex < rcGroups.Length; rcGroupIndex++)
                    {
                        var rcGroup = rcGroups[rcGroupIndex];
                        // Profile models of every group are flattened in group order into one
                        // unnamed stack.
                        foreach (var model in GetProfileModelsPerRcGroup(rcGroup, rcGroupIndex))
                            yield return model;
                    }
                }

                return new[] { new AxisPlotRenderer.TickStack(string.Empty, GetProfileModelsOfAllRcGroups().ToArray()) };
            }

            AxisPlotRenderer.TickStack[] GetAssetsPerRcGroupPlotData()
            {
                IEnumerable<AxisGraphModel> GetAssetModelsOfAllRcGroups()
                {
                    for (var rcGroupIndex = 0; rcGroupIndex < rcGroups.Length; rcGroupIndex++)
                    {
                        var rcGroup = rcGroups[rcGroupIndex];
                        // Asset models of every group are flattened in group order into one
                        // unnamed stack.
                        foreach (var model in GetAssetModelsPerRcGroup(rcGroup, rcGroupIndex))
                            yield return model;
                    }
                }

                return new[] { new AxisPlotRenderer.TickStack(string.Empty, GetAssetModelsOfAllRcGroups().ToArray()) };
            }

            // Builds one stack per active set, combining the profile models of every group
            // restricted to that set. These stacks are not filtered for empty content.
            AxisPlotRenderer.TickStack[] GetProfileSetsByProfilesPerRcGroupPlotData()
            {
                if (_dep.Assets.Length == 0 || !_dep.ProfileSets.HasContent())
                    return default;

                var activeProfileSets = GetActiveProfileSetStates();
                var stacks = new AxisPlotRenderer.TickStack[activeProfileSets.Length];
                for (var i = 0; i < activeProfileSets.Length; i++)
                {
                    var profileSet = activeProfileSets[i];
                    // Cleared for each set and copied with ToArray, as in the yearly profile-set
                    // builder.
                    _combinedProfileSetsCache.Clear();

                    for (var j = 0; j < rcGroups.Length; j++)
                    {
                        var rcGroup = rcGroups[j];
                        var profileModels = GetProfileModelsPerRcGroup(rcGroup, j, profileSet);
                        _combinedProfileSetsCache.AddRange(profileModels);
                    }

                    stacks[i] = new AxisPlotRenderer.TickStack(profileSet.Set.Name, _combinedProfileSetsCache.ToArray());
                }

                return stacks.ToArray();
            }

            // Builds one stack per active set, combining the per-asset models of every group
            // restricted to that set, without filtering.
            AxisPlotRenderer.TickStack[] GetProfileSetsByAssetsPerRcGroupPlotData()
            {
                if (_dep.Assets.Length == 0 || !_dep.ProfileSets.HasContent())
                    return default;

                var activeProfileSets = GetActiveProfileSetStates();
                var stacks = new AxisPlotRenderer.TickStack[activeProfileSets.Length];
                for (var i = 0; i < activeProfileSets.Length; i++)
                {
                    var profileSet = activeProfileSets[i];
                    _combinedProfileSetsCache.Clear();

                    for (var j = 0; j < rcGroups.Length; j++)
                    {
                        var rcGroup = rcGroups[j];
                        var assetModels = GetAssetModelsPerRcGroup(rcGroup, j, profileSet);
                        _combinedProfileSetsCache.AddRange(assetModels);
                    }

                    stacks[i] = new AxisPlotRenderer.TickStack(profileSet.Set.Name, _combinedProfileSetsCache.ToArray());
                }

                return stacks.ToArray();
            }

            // For each set, the company models of all groups are flattened into one model. A
            // company can therefore appear once per group, at that group's x.
            AxisPlotRenderer.TickStack[] GetProfileSetsByCompaniesPerRcGroupPlotData()
            {
                if (_dep.Assets.Length == 0 || !_dep.ProfileSets.HasContent())
                    return default;

                var ys = _dep.ActiveProfiles.SelectMany(p => new[] { p.YearRange.From, p.YearRange.To }).Distinct().ToArray();
                if (!ys.HasContent())
                    return default;

                var yearFrom = ys.Min();
                var yearTo = ys.Max();

                var activeProfileSets = GetActiveProfileSetStates();
                var stacks = new AxisPlotRenderer.TickStack[activeProfileSets.Length];
                for (var i = 0; i < activeProfileSets.Length; i++)
                {
                    var profileSetState = activeProfileSets[i];
                    _combinedProfileSetsCache.Clear();

                    for (var j = 0; j < rcGroups.Length; j++)
                    {
                        var rcGroup = rcGroups[j];
                        var companyModels = GetCompanyModelsPerRcGroup(yearFrom, yearTo, rcGroup, j, profileSetState);
                        _combinedProfileSetsCache.AddRange(companyModels);
                    }

                    var graphs = _combinedProfileSetsCache.SelectMany(m => m.Graphs).ToArray();
                    var graphModel = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, graphs);

                    stacks[i] = new AxisPlotRenderer.TickStack(profileSetState.Set.Name, new[] { graphModel });
                }

                // Keeps only sets where at least one model has data.
                return stacks.Where(s => s.SubStacks.HasAny(g => g.HasData)).ToArray();
            }
            
            // Same dispatch as GetPlotModels, except that an unsupported stacking type under
            // CompareProfileSets throws here instead of logging.
            switch (_dep.StackGroups)
            {
                case StackGroups.StackAll:
                    switch (_dep.StackingType)
                    {
                        case DataStackingType.Company:
                            return GetCompaniesPerRcGroupPlotData();
                        case DataStackingType.Profile:
                        case DataStackingType.Phase:
                            return GetProfilesPerRcGroupPlotData();
                        case DataStackingType.Asset:
                            return GetAssetsPerRcGroupPlotData();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                
                case StackGroups.CompareProfileSets:
                    switch (_dep.StackingType)
                    {
                        case DataStackingType.Company:
                            return GetProfileSetsByCompaniesPerRcGroupPlotData();
                        case DataStackingType.Profile:
                        case DataStackingType.Phase:
                            return GetProfileSetsByProfilesPerRcGroupPlotData();
                        case DataStackingType.Asset:
                            return GetProfileSetsByAssetsPerRcGroupPlotData();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
