/*
 * Groups time series for one asset: production, cash flow and emission values behind
 * IProductionValues, ICashFlowValues and IEmissionValues. It also carries the asset reference,
 * source file details, currency, resource class, project category and audit info. Every property
 * is read-only, so changes go through the Assign, Update, Add and Set methods. The Add and Set
 * methods take the same arguments as the matching methods of the three value interfaces, and the
 * Has methods report whether there is data overall and for each kind of series.
 */
using System;

using System.Collections.Generic;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Generic.Currency;
using Dorvorio.Shared.Models.Generic.Time;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    public interface IProductionProfile
    {
        /// <summary>
        /// The four Reference members have the same names and types as the members of
        /// IContentReference, which is the type AssignAsset takes.
        /// </summary>
        string ReferenceContentType { get; }
        Guid ReferenceContentId { get; }
        string ReferenceDataType { get; }
        string ReferenceContentName { get; }

        // source of asset origin
        string Source { get; }
        // original filename
        string OriginalFileName { get; }
        // Excel sheetname
        string SheetName { get; }
        // Excel sheet number
        int SheetNumber { get; }
        // name of profile
        string Name { get; }
        // a set containing different sub productions that all belong to one and the same asset
        Guid ProfileSet { get; }
        /// <summary>
        /// TimeUnit has no Update method, unlike currency, currency unit, resource class and
        /// project category.
        /// </summary>
        TimeUnit TimeUnit { get;  }
        CurrencyCode Currency { get;  }
        CurrencyUnit CurrencyUnit { get;  }
        ResourceClass ResourceClass { get; }

        ProjectCategory ProjectCategory { get; }

        IProductionValues ProductionValues { get; }
        ICashFlowValues CashFlowValues { get; }
        IEmissionValues EmissionValues { get; }

        // audit trail info
        AuditInfo AuditInfo { get; }
        Guid ContentId { get; }


        List<int> GetFullTimeRange();
        bool HasData();
        bool HasProductionData();
        bool HasCashFlowData();
        bool HasEmissionsData();
        void AssignAsset(IContentReference asset);
        /// <summary>
        /// ProfileSet above is a Guid, the same type as IProfileSet.ContentId.
        /// </summary>
        void AssignProfileSet(IProfileSet set);
        void UpdateName(string name);
        void UpdateContentId(Guid newContentId);
        void UpdateCurrency( CurrencyCode currency );
        void UpdateCurrencyUnit( CurrencyUnit unit );
        void UpdateResourceClass( ResourceClass rc );

        void UpdateProjectCategory( ProjectCategory projectCategory );


        // Production profile
        void AddProductionValues( int timeValue, double oilValueBase, double gasValueBase, double condValueBase, double nglValueBase, double summaryValueBase );
        /// <summary>
        /// Three-case overload: oil and gas take low, base and high values, while condensate and
        /// NGL take one value each, because IProductionValues keeps only base series for them.
        /// </summary>
        void AddProductionValues( int timeValue, double oilValueLow, double oilValueBase, double oilValueHigh, double gasValueLow, double gasValueBase, double gasValueHigh, double condValue, double nglValue, double summaryValue );
        void SetOilValues(List<double> oilValuesBase);
        void SetOilValues( List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh );
        void SetGasValues( List<double> gasValuesBase);
        void SetGasValues(List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh);
        void SetCondensateValues( List<double> condValuesBase);
        void SetNglValues( List<double> nglValuesBase);
        void SetAddProductionSummaryValues(List<double> summaryValuesBase);

        // Cash flow profile
        void AddCashFlowValues( int timeValue, double opexValueBase, double capexValueBase, double taxPayableValueBase, double postTaxCashFlowValueBase, double revenueValueBase, double summaryValueBase );
        /// <summary>
        /// No revenue setter is declared at this level, so revenue enters only through
        /// AddCashFlowValues.
        /// </summary>
        void SetOpexValues( List<double> opexValuesBase );
        void SetCapexValues( List<double> opexValuesBase );
        void SetTaxPayableValues( List<double> opexValuesBase );
        void SetPostTaxCashflowValues( List<double> opexValuesBase );
        /// <summary>
        /// Sets the cash flow summary series, like ICashFlowValues.SetSummaryValues.
        /// </summary>
        void SetCashflowSummaryValues( List<double> opexValuesBase );

        // Emissions profile
        void AddEmissionValues(int timeValue, double co2ValueTotal, double noxValueTotal);
        void SetCo2Values(List<double> values);
        void SetNoxValues(List<double> values);
    }
}
