/*
 * Polygon map object for fields that also carries licensees, yearly and expected investments,
 * reserves and the discoveries attached to it. The constructor starts every collection empty and
 * hooks RefreshOptions to the licence manager's field-data event, removing the hook when the
 * object is being destroyed. Private helpers build the data: two of them pull investment reports
 * from the field manager and turn rows of "Year" and "Investment" text into YearFloat values; one
 * parses a JSON "Reserves" property; one turns a JSON "Licensees" property into FieldLicensee
 * objects. Discoveries arrive one at a time through AddDiscovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MapObjects.Utils;
using Newtonsoft.Json;
using ILicenced = Dorvorio.Pres.MapObjects.Utils.ILicenced;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// Represents a single Field object in the game.
    /// </summary>
    public class Field : AbstractPolygonMapObject, ILicenced
    {
        #region Private Sub-Types
        
        /// <summary>
        /// Licensee record deserialized from the JSON in the feature's "Licensees" property; the
        /// attributes map its JSON names onto the properties.
        /// </summary>
        private class FieldLicensee : ILicensee
        {
            // Constructor
            public FieldLicensee(string companyName, string companyShare, string fromDate, string toDate)
            {
                CompanyName = companyName;
                // The share arrives as text and is turned into a double by
                // Conversions.ParseDouble.
                CompanyShare = Conversions.ParseDouble(companyShare);
                LicenseeFrom = fromDate;
                LicenseeTo = toDate;
            }

            // Properties
            [JsonProperty("LicenseeCompany")]
            public string CompanyName { get; }

            [JsonProperty("CompanyShare")]
            public double CompanyShare { get; }

            [JsonProperty("LicenseeFrom")]
            public string LicenseeFrom { get; }
            /// <summary>
            /// Parsed again on every read; DateTime.Parse uses the current culture and throws on
            /// null or unreadable text.
            /// </summary>
            public DateTime FromDate => DateTime.Parse(LicenseeFrom);

            [JsonProperty("LicenseeTo")]
            public string LicenseeTo { get; }
            public DateTime ToDate => DateTime.Parse(LicenseeTo);
        }

        #endregion
    
        #region Private Fields

        private readonly List<Discovery> _discoveries = new List<Discovery>();

        #endregion

        #region Public Fields

        public string Operator { get; }
        public string CurrentActivityStatus { get; }
        public string HcType { get; }
        public string DiscoveryWellboreName { get; }

        /// <summary>
        /// Exposes the backing list itself, so it reflects every later AddDiscovery call.
        /// </summary>
        public IEnumerable<Discovery> Discoveries => _discoveries;
        
        public List<ILicensee> Licencees { get; }
        public IEnumerable<YearFloat> YearlyInvestments { get; }
        public IEnumerable<YearFloat> ExpectedInvestments { get; }
        public Utils.Reserves Reserves { get; }
        
        #endregion

        #region Override Fields
        
        public override DataType DataType => DataType.Field;
        public override Action OnPropertiesUpdated { get; set; }
        
        #endregion

        /// <summary>
        /// Licensees, investments and reserves all start empty here. The event subscription keeps
        /// this object reachable from the licence manager until it is disposed.
        /// </summary>
        public Field(Feature field, SubLayer layer) : base(field, layer)
        {
            Licencees = new List<ILicensee>();
            YearlyInvestments = new List<YearFloat>();
            ExpectedInvestments = new List<YearFloat>();
            Reserves = new Utils.Reserves();

            DataManagerFactory.GetJallatorLicenceManager().OnFieldDataLoaded += RefreshOptions;
            OnDestroying += () => DataManagerFactory.GetJallatorLicenceManager().OnFieldDataLoaded -= RefreshOptions;
        }

        /// <summary>
        /// Adds up the Value of each entry; an empty sequence gives 0, and values 1.5 and 2.5 give
        /// 4.
        /// </summary>
        private static float Sum(IEnumerable<YearFloat> input)
        {
            var sum = 0f;
            foreach (var val in input)
            {
                sum += val.Value;
            }

            return sum;
        }

        /// <summary>
        /// Each report row is indexed by "Year" and "Investment"; a missing key or unparsable text
        /// throws, and the numbers are parsed with the current culture.
        /// </summary>
        private IEnumerable<YearFloat> GetFieldInvestments(string fieldName)
        {
            var fieldManager = DataManagerFactory.GetFieldManager();
            var report = fieldManager.GetFieldInvestmentsYearlyReport(fieldName, fieldManager.AvailableFieldInvestmentProperties);
            IList<YearFloat> yearFloats = new List<YearFloat>();
            foreach (var item in report)
            {
                int year = int.Parse(item["Year"]);
                float value = float.Parse(item["Investment"]);
                var yearFloat = new YearFloat(year, value);
                yearFloats.Add(yearFloat);
            }

            return yearFloats;
        }

        private IEnumerable<YearFloat> GetFieldExpectedInvestments(string fieldName)
        {
            var fieldManager = DataManagerFactory.GetFieldManager();
            // Same conversion as GetFieldInvestments, but over the expected-investments report.
            var report = fieldManager.GetFieldInvestmentsExpectedReport(fieldName, fieldManager.AvailableFieldInvestmentProperties);
            IList<YearFloat> yearFloats = new List<YearFloat>();
            foreach (var item in report)
            {
                int year = int.Parse(item["Year"]);
                float value = float.Parse(item["Investment"]);
                var yearFloat = new YearFloat(year, value);
                yearFloats.Add(yearFloat);
            }

            return yearFloats;
        }

        private Utils.Reserves GetFieldReserves(Feature field)
        {
            // Indexes the property directly, so a feature without "Reserves" throws.
            string reservesString = field.Properties["Reserves"].ToString();
            var reserves = new Utils.Reserves();

            // An empty string yields a default Reserves; otherwise the text must be a JSON array,
            // where "[]" also yields the default and only the first element is kept.
            if (!reservesString.Equals(string.Empty))
            {
                var deserializedReserves = JsonConvert.DeserializeObject<Utils.Reserves[]>(reservesString);
                if (deserializedReserves.Any())
                {
                    reserves = deserializedReserves.First();
                }
            }

            return reserves;
        }

        private static List<ILicensee> LoadLicencees(Feature field)
        {
            var licensees = new List<ILicensee>();
            // A feature without "Licensees" yields an empty list rather than an error.
            if (field.Properties.ContainsKey("Licensees"))
            {
                var fieldLicensees = JsonConvert
                    .DeserializeObject<FieldLicensee[]>(field.Properties["Licensees"].ToString());

                // FieldLicensee implements ILicensee, so Cast only changes the static type of each
                // element.
                licensees.AddRange(fieldLicensees.Cast<ILicensee>());
            }

            return licensees;
        }

        /// <summary>
        /// No duplicate check: adding the same discovery twice lists it twice.
        /// </summary>
        public void AddDiscovery(Discovery discovery)
        {
            _discoveries.Add(discovery);
        }

        protected override void CheckDependencies()
        {
        }
    }
}
