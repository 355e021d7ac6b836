/*
 * Describes one production profile: the asset it refers to, where it was read from (source, file,
 * sheet), its profile set, time unit, currency and classification, plus three containers for the
 * production, cash-flow and emission series. Both constructors always set the three container
 * properties to non-null objects, creating empty containers when none are given, so the Has
 * methods and GetFullTimeRange can read their TimeValues directly. The Add and Set methods only
 * forward to the matching container, so the profile keeps no series of its own. Properties with
 * only a getter, such as the source, sheet, time unit, audit info and the containers, are fixed
 * once constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Portfolio;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Generic.Currency;
using Dorvorio.Shared.Models.Generic.Time;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// One production profile of one asset, with its production, cash-flow and emission series.
    /// </summary>
    public class ProductionProfile : IProductionProfile
    {
        public string ReferenceContentType { get; private set; }
        public Guid ReferenceContentId { get; private set; }
        public string ReferenceDataType { get; private set; }
        public string ReferenceContentName { get; private set; }
        public string Source { get; }
        public string OriginalFileName { get; }
        public string SheetName { get; }
        public int SheetNumber { get; }
        public string Name { get; private set; }
        public Guid ProfileSet { get; private set; }
        public TimeUnit TimeUnit { get; }
        public CurrencyCode Currency { get; private set; }
        public CurrencyUnit CurrencyUnit { get; private set; }
        public ResourceClass ResourceClass { get; private set; }
        public ProjectCategory ProjectCategory { get; private set; }
        public IProductionValues ProductionValues { get; }
        public ICashFlowValues CashFlowValues { get; }
        public IEmissionValues EmissionValues { get; }
        public AuditInfo AuditInfo { get; }
        public Guid ContentId { get; private set; }

        /// <summary>
        /// Creates a profile with empty series. SheetNumber has only a getter and is not a
        /// parameter here, so it is always 0 for profiles made this way. ProfileSet stays
        /// Guid.Empty until AssignProfileSet is called.
        /// </summary>
        public ProductionProfile(string referenceContentType, Guid referenceContentId, string referenceDataType, string referenceContentName,
            string source, string originalFileName, string sheetName, string name, TimeUnit timeUnit, CurrencyCode currency,
            CurrencyUnit currencyUnit, ResourceClass resourceClass, ProjectCategory projectCategory, AuditInfo auditInfo, Guid contentId)
        {
            ReferenceContentType = referenceContentType;
            ReferenceContentId = referenceContentId;
            ReferenceDataType = referenceDataType;
            ReferenceContentName = referenceContentName;
            Source = source;
            OriginalFileName = originalFileName;
            SheetName = sheetName;
            Name = name;
            TimeUnit = timeUnit;
            Currency = currency;
            CurrencyUnit = currencyUnit;
            ResourceClass = resourceClass;
            ProjectCategory = projectCategory;
            AuditInfo = auditInfo;
            ContentId = contentId;
            ProductionValues = new ProductionValues();
            CashFlowValues = new CashFlowValues();
            EmissionValues = new EmissionValues();
        }

        /// <summary>
        /// Rebuilds a profile from its DTO. Series containers present in the DTO are taken by
        /// reference, so the profile and the DTO share them; only missing ones are replaced by
        /// empty containers.
        /// </summary>
        public ProductionProfile(ProductionProfileDto dto)
        {
            ReferenceContentType = dto.ReferenceContentType;
            ReferenceContentId = dto.ReferenceContentId;
            ReferenceDataType = dto.ReferenceDataType;
            ReferenceContentName = dto.ReferenceContentName;
            Source = dto.Source;
            OriginalFileName = dto.OriginalFileName;
            SheetName = dto.SheetName;
            SheetNumber = dto.SheetNumber;
            Name = dto.Name;
            ProfileSet = dto.ParentSet;
            TimeUnit = dto.TimeUnit;
            Currency = dto.Currency;
            CurrencyUnit = dto.CurrencyUnit;
            ResourceClass = dto.ResourceClass;
            ProjectCategory = dto.ProjectCategory;
            // A missing AuditInfo stays null rather than becoming an empty object, so readers of
            // AuditInfo have to handle null.
            AuditInfo = dto.AuditInfo != null ? new AuditInfo(dto.AuditInfo) : null;
            ContentId = dto.ContentId;
            ProductionValues = dto.ProductionValues ?? new ProductionValues();
            CashFlowValues = dto.CashFlowValues ?? new CashFlowValues();
            EmissionValues = dto.EmissionValues ?? new EmissionValues();
        }

        /// <summary>
        /// Every year of any series, once each and in ascending order.
        /// </summary>
        public List<int> GetFullTimeRange()
        {
            // Merges the three TimeValues lists, drops repeats and sorts in ascending order.
            // Example: production 2025 and 2026, cash flow 2024 and 2025, and no emissions give
            // 2024, 2025, 2026. When all three are empty, the result is an empty list.
            return ProductionValues.TimeValues.Concat(CashFlowValues.TimeValues).Concat(EmissionValues.TimeValues)
                .Distinct().OrderBy(t => t).ToList();
        }

        /// <summary>
        /// Each series counts as filled by its TimeValues alone, so values given through the Set
        /// methods without any time values still count as no data.
        /// </summary>
        public bool HasData() => HasProductionData() || HasCashFlowData() || HasEmissionsData();
        public bool HasProductionData() => ProductionValues.TimeValues.Count > 0;
        public bool HasCashFlowData() => CashFlowValues.TimeValues.Count > 0;
        public bool HasEmissionsData() => EmissionValues.TimeValues.Count > 0;

        /// <summary>
        /// Copies the four reference values at this moment; the profile does not follow later
        /// changes to the asset.
        /// </summary>
        public void AssignAsset(IContentReference asset)
        {
            ReferenceContentType = asset.ReferenceContentType;
            ReferenceContentId = asset.ReferenceContentId;
            ReferenceDataType = asset.ReferenceDataType;
            ReferenceContentName = asset.ReferenceContentName;
        }

        public void AssignProfileSet(IProfileSet set) => ProfileSet = set.ContentId;
        public void UpdateName(string name) => Name = name;
        public void UpdateContentId(Guid newContentId) => ContentId = newContentId;
        public void UpdateCurrency(CurrencyCode currency) => Currency = currency;
        public void UpdateCurrencyUnit(CurrencyUnit unit) => CurrencyUnit = unit;
        public void UpdateResourceClass(ResourceClass rc) => ResourceClass = rc;
        public void UpdateProjectCategory(ProjectCategory projectCategory) => ProjectCategory = projectCategory;

        /// <summary>
        /// Base-case overload: appends one time step to the production series and leaves the low
        /// and high oil and gas lists untouched.
        /// </summary>
        public void AddProductionValues(int timeValue, double oilValueBase, double gasValueBase, double condValueBase, double nglValueBase, double summaryValueBase)
            => ProductionValues.AddValues(timeValue, oilValueBase, gasValueBase, condValueBase, nglValueBase, summaryValueBase);

        /// <summary>
        /// Low/base/high overload: appends one step to every production list. If a profile mixes
        /// both overloads, its low and high lists end up shorter than TimeValues, and their indices
        /// no longer match the time steps.
        /// </summary>
        public void AddProductionValues(int timeValue, double oilValueLow, double oilValueBase, double oilValueHigh, double gasValueLow, double gasValueBase, double gasValueHigh, double condValue, double nglValue, double summaryValue)
            => ProductionValues.AddValues(timeValue, oilValueLow, oilValueBase, oilValueHigh, gasValueLow, gasValueBase, gasValueHigh, condValue, nglValue, summaryValue);

        /// <summary>
        /// These hand the given list object to the container, which keeps it; TimeValues is not
        /// changed, and nothing checks that the lengths match.
        /// </summary>
        public void SetOilValues(List<double> oilValuesBase) => ProductionValues.SetOilValuesBase(oilValuesBase);
        public void SetOilValues(List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh) => ProductionValues.SetOilValues(valuesLow, valuesBase, valuesHigh);
        public void SetGasValues(List<double> gasValuesBase) => ProductionValues.SetGasValuesBase(gasValuesBase);
        public void SetGasValues(List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh) => ProductionValues.SetGasValues(valuesLow, valuesBase, valuesHigh);
        public void SetCondensateValues(List<double> condValuesBase) => ProductionValues.SetCondensateValues(condValuesBase);
        public void SetNglValues(List<double> nglValuesBase) => ProductionValues.SetNglValues(nglValuesBase);
        public void SetAddProductionSummaryValues(List<double> summaryValuesBase) => ProductionValues.SetSummaryValues(summaryValuesBase);

        /// <summary>
        /// Revenue can be appended here, but the profile has no method that replaces the whole
        /// revenue series.
        /// </summary>
        public void AddCashFlowValues(int timeValue, double opexValueBase, double capexValueBase, double taxPayableValueBase, double postTaxCashFlowValueBase, double revenueValueBase, double summaryValueBase)
            => CashFlowValues.AddValues(timeValue, opexValueBase, capexValueBase, taxPayableValueBase, postTaxCashFlowValueBase, revenueValueBase, summaryValueBase);

        public void SetOpexValues(List<double> opexValuesBase) => CashFlowValues.SetOpexValues(opexValuesBase);
        /// <summary>
        /// Whatever the parameter is called, each of these methods passes its list to a different
        /// series: capex, tax payable, post-tax cash flow and the cash-flow summary.
        /// </summary>
        public void SetCapexValues(List<double> opexValuesBase) => CashFlowValues.SetCapexValues(opexValuesBase);
        public void SetTaxPayableValues(List<double> opexValuesBase) => CashFlowValues.SetTaxPayableValues(opexValuesBase);
        public void SetPostTaxCashflowValues(List<double> opexValuesBase) => CashFlowValues.SetPostTaxCashFlowValues(opexValuesBase);
        public void SetCashflowSummaryValues(List<double> opexValuesBase) => CashFlowValues.SetSummaryValues(opexValuesBase);

        public void AddEmissionValues(int timeValue, double co2ValueTotal, double noxValueTotal) => EmissionValues.AddValues(timeValue, co2ValueTotal, noxValueTotal);
        public void SetCo2Values(List<double> values) => EmissionValues.SetCo2Values(values);
        public void SetNoxValues(List<double> values) => EmissionValues.SetNoxValues(values);

        public override string ToString() => Name;
    }
}
