/*
 * Declares a store of field records fed from string sources. There is one Load method per data
 * kind: info, outlines, activity status, licensees, reserves, yearly production, yearly and
 * expected investments, tax balance and descriptions. LoadAllFieldData takes most of these sources
 * in one call. Fields can also arrive as GeoJSON Features through AddField and AddFields, and
 * SaveFields writes them to a destination. They are read back as typed lists per data kind, as
 * Features looked up by Guid, or as IReport objects built from chosen attribute names.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Models.NPD.Fields;
using Dorvorio.Core.Common;
using GeoJSON.Net.Feature;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Shared.Models.ProductionProfiles;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;
using Dorvorio.Shared.Models.Generic.Assets;

/*
Interface for managing the fields of the North Sea.
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IFieldManager
    {
        /// <summary>
        /// This is a settable delegate property, not an event, so assigning with = drops any
        /// handler already attached; subscribers should combine with +=.
        /// </summary>
        Action<Guid[]> OnFieldAdded { get; set; }
        void LoadFields(string infoSource);
        void LoadFieldOutlines(string outlineSource);
        void LoadFieldActivityStatus(string activitySource);
        void LoadFieldLicensees(string licenseeSource);
        void LoadFieldReserves(string reservesSource);
        void LoadFieldProductionYearly(string fieldProductionYearly);
        void LoadFieldInvestmentsYearly(string investmentSource);
        /// <summary>
        /// Takes a parameter named the same as LoadFieldInvestmentsYearly's, so the two sources are
        /// told apart only by which method is called; each has its own getter and report pair.
        /// </summary>
        void LoadFieldInvestmentsExpected(string investmentSource);
        void LoadFieldTaxBalance(string taxBalanceSource);
        void LoadFieldDescription(string fieldDescriptionSource);
        /// <summary>
        /// All nine parameters are strings, so sources passed in the wrong order still compile.
        /// There is no tax balance parameter, which leaves LoadFieldTaxBalance as the only member
        /// here that takes that source.
        /// </summary>
        void LoadAllFieldData(
            string fieldsSource,
            string fieldsOutlineSource,
            string fieldActivitySource,
            string fieldLicenseeSource,
            string fieldReservesSource,
            string productionYearlySource,
            string fieldInvestmentYearlySrc,
            string fieldInvestmentExpectedSrc,
            string fieldDescriptionSource
            );
        void AddField(Feature field);
        void AddFields(Feature[] fields);
        void SaveFields(string destination);
        /// <summary>
        /// Get-only, but it returns a Dictionary, so callers holding it can still change its
        /// entries.
        /// </summary>
        Dictionary<string, string> PrettierAttributes { get; }
        /// <summary>
        /// There is one attribute-name array per data kind. Outline has no matching report method,
        /// and the single investment array sits beside both the yearly and the expected investment
        /// reports.
        /// </summary>
        string[] AvailableFieldProperties { get; }
        string[] AvailableFieldOutlineProperties { get; }
        string[] AvailableFieldLicenceeProperties { get; }
        string[] AvailableFieldActivityStatusProperties { get; }
        string[] AvailableFieldReservesProperties { get; }
        string[] AvailableFieldProductionYearlyProperties { get; }
        string[] AvailableFieldInvestmentProperties { get; }
        string[] AvailableFieldTaxBalanceProperties { get; }
        string[] AvailableFieldDescriptionProperties { get; }
        string[] AvailableFieldNames { get; }
        /// <summary>
        /// A string name is the lookup key here and in every report overload, while GetFieldFeature
        /// uses a Guid.
        /// </summary>
        IField GetField(string fieldName);
        IList<IField> GetAllFields();
        Feature GetFieldFeature(Guid id);
        List<Feature> GetFieldFeatures();
        IList<IFieldActivityStatus> GetAllFieldActivityStatuses();
        IList<IFieldLicensee> GetAllFieldLicensees();
        IList<IFieldReserves> GetAllFieldReserves();
        IList<IFieldProduction> GetAllFieldProductionYearly();
        IList<IFieldInvestment> GetAllFieldInvestmentsYearly();
        IList<IFieldInvestment> GetAllFieldInvestmentsExpected();
        IList<IFieldTaxBalance> GetAllFieldTaxBalances();
        IList<IFieldDescription> GetAllFieldDescriptions();
        int GetNumberOfFields();
        /// <summary>
        /// Each report kind comes as a pair of overloads, one taking a single field name and one an
        /// array of names, both with the attribute names to include.
        /// </summary>
        IReport GetFieldReport(string fieldName, string[] forFieldAttributes);
        IReport GetFieldReport(string[] fieldNames, string[] forFieldAttributes);
        IReport GetFieldActivityStatusReport(string fieldName, string[] forFieldActivityStatusAttributes);
        IReport GetFieldActivityStatusReport(string[] fieldNames, string[] forFieldActivityStatusAttributes);
        IReport GetFieldLicenseesReport(string fieldName, string[] forFieldLicenseesAttributes);
        IReport GetFieldLicenseesReport(string[] fieldNames, string[] forFieldLicenseesAttributes);
        IReport GetFieldReservesReport(string fieldName, string[] forFieldReservesAttributes);
        IReport GetFieldReservesReport(string[] fieldNames, string[] forFieldReservesAttributes);
        IReport GetFieldProductionYearlyReport(
            string fieldDiscoveryName,
            string[] forFieldDiscoveryAttribute);
        IReport GetFieldProductionYearlyReport(
            string[] fieldDiscoveryNames,
            string[] forFieldDiscoveryAttribute);
        IReport GetFieldInvestmentsYearlyReport(string fieldName, string[] forFieldInvestmentsAttributes);
        IReport GetFieldInvestmentsYearlyReport(string[] fieldNames, string[] forFieldInvestmentsAttributes);
        IReport GetFieldInvestmentsExpectedReport(string fieldName, string[] forFieldInvestmentsAttributes);
        IReport GetFieldInvestmentsExpectedReport(string[] fieldNames, string[] forFieldInvestmentsAttributes);
        IReport GetFieldTaxBalanceReport(string fieldName, string[] forFieldTaxBalanceAttributes);
        IReport GetFieldTaxBalanceReport(string[] fieldNames, string[] forFieldTaxBalanceAttributes);
        IReport GetFieldDescriptionReport(
            string fieldName,
            string[] withFieldDescriptionAttributes);
        IReport GetFieldDescriptionReport(
            string[] fieldNames,
            string[] withFieldDescriptionAttributes);
    }
}
