/*
 * Holds one licence record built from a dictionary of JSON values keyed by column titles.
 * ParseModel looks up each field through local helpers that log a missing or unreadable value and
 * put an empty or -1 value in its place instead of throwing. The licence key is the exception,
 * because it is read directly. SplitPreDrillVolumes breaks each semicolon-separated pre-drill row
 * into name, volume and chance of success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Shared.Models.JALLATOR;
using Newtonsoft.Json;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Licence
{
    public class QuanorennLicenceModel
    {
        /// <summary>
        /// One pre-drill row. HasData is true if any of its three parts has non-whitespace text.
        /// </summary>
        public struct PreDrillVolume
        {
            public string Name;
            public string Mboe;
            public string Cos;

            public bool HasData => !Name.IsNullOrWhitespace() || !Mboe.IsNullOrWhitespace() || !Cos.IsNullOrWhitespace();

            public PreDrillVolume(string name, string mboe, string cos)
            {
                this.Name = name;
                this.Mboe = mboe;
                this.Cos = cos;
            }
        }

        public string Licence;
        public JallatorOwnership[] CompanyOwnership;
        public string AwardRound;
        public string ValidDate;
        public string Status;
        public string DrillDate;
        public string[] ProspectOrDiscoveryName;
        public PreDrillVolume[] PreDrillVolumesCos;
        public string RecentWellDrilled;
        public string Rig;
        public string[] Blocks;
        public string AreaSection;
        public string Region;
        public string WellType;
        public string UpdateInfo;
        public string DateUpdated;
        public int PageNumber;
        public string NpdId;
        public Guid DorvorioId;

        /// <summary>
        /// The only key read with the dictionary indexer, so a record without it throws
        /// KeyNotFoundException instead of being logged.
        /// </summary>
        private const string _licenceNameKey = "Licence";

        /// <summary>
        /// Predrill volume is returned from HGF graph as a single complex string. Extracts the name, the volume and the chance of success
        /// from a row such as "20030 BOE, CoS= 0.15".
        /// </summary>
        /// <param name="fullRow"></param>
        /// <returns><0: well name, 1: well volume, 2: cos volume></returns>
        public static string[] SplitPreDrillVolumes(string fullRow)
        {
            try
            {
                // A row without ", " is returned whole as the name, with an empty volume and
                // chance.
                if (!fullRow.Contains(", "))
                    return new[] { fullRow, string.Empty, string.Empty };

                // The row is split on every comma, but only the first two pieces are used.
                var splitOnComma = fullRow.Split(',');

                string beforeComma = splitOnComma[0];
                // Drops the three-letter label and the equals sign after trimming, e.g. "CoS= 0.15"
                // gives "0.15".
                string cosVolume = splitOnComma[1].Trim().Substring(3).TrimStart('=').Trim();

                var splitOnWhiteSpaceBeforeComma = beforeComma.Split(' ');
                // The volume is the second-to-last space-separated token before the comma. For
                // "Alpha 20030 BOE, CoS= 0.15" the tokens are Alpha, 20030 and BOE, so the volume
                // is "20030", the name is "Alpha " and the chance is "0.15".
                string volumeBoe = splitOnWhiteSpaceBeforeComma[splitOnWhiteSpaceBeforeComma.Length - 2];
                
                // The name is everything before the first occurrence of the volume text, and its
                // trailing space is kept.
                string name = beforeComma.Substring(0, beforeComma.IndexOf(volumeBoe));
                
                return new[] {name, volumeBoe, cosVolume};
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed parsing pre-drill volume row ({fullRow}): {e}");
                return new[] { fullRow.Trim(), string.Empty, string.Empty };
            }
        }

        public static QuanorennLicenceModel ParseModel(Dictionary<string, object> jsonData, string name, Guid contentId)
        {
            string licence = jsonData[_licenceNameKey] as string;

            // Bad or missing ownership data is logged and gives an empty array.
            JallatorOwnership[] GetCompanyOwnership(object data)
            {
                try
                {
                    return JsonConvert.DeserializeObject<JallatorOwnership[]>(data.ToString());
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed parsing company ownership data: {data}. {e}");
                    return new JallatorOwnership[0];
                }
            }

            // A missing key gives an empty array.
            string[] GetStringArray(object data) => data == null ? new string[0] : JsonConvert.DeserializeObject<string[]>(data.ToString());

            // An absent value gives no rows. An empty string gives one row whose name is empty, so
            // its HasData is false.
            PreDrillVolume[] GetPreDrillVolumes(object data) =>
                data == null ? new PreDrillVolume[0] : data.ToString().Split(';').Select(r =>
                {
                    var values = SplitPreDrillVolumes(r);
                    return new PreDrillVolume(values[0], values[1], values[2]);
                }).ToArray();

            // Gives -1 for a missing or non-numeric value.
            int GetInt(object data) => int.TryParse(data?.ToString(), out var result) ? result : -1;
            string GetValueString(string key) => GetValue(key) as string ?? string.Empty;

            // Logs a missing key together with the licence and returns null, which the helpers
            // turn into their empty defaults.
            object GetValue(string key)
            {
                if (jsonData.TryGetValue(key, out object value))
                    return value;

                Debug.LogError($"Can't find value of key: {key}. licence: {licence}");
                return null;
            }

            string GetWellType()
            {
                string result = GetValueString("Well type (W wildcat, A appraisal)");
                // A well type of "0" is treated as no well type.
                if (result == "0")
                    return string.Empty;

                return result;
            }

            return new QuanorennLicenceModel
            {
                Licence = licence,
                CompanyOwnership = GetCompanyOwnership(GetValue("Ownership")),
                AwardRound = GetValueString("Award round"),
                ValidDate = GetValueString("DoD / Valid date"),
                Status = GetValueString("Status"),
                DrillDate = GetValueString("Drill date"),
                ProspectOrDiscoveryName = GetStringArray(GetValue("Prospect/discovery name")),
                PreDrillVolumesCos =
                    GetPreDrillVolumes(GetValue("Pre drill Volumes and CoS")),
                RecentWellDrilled = GetValueString(
                    "Most recent E&A well drilled in acreage (list may not be complete)"),
                Rig = GetValueString("Rig to use (number indicate sequence for rig slot)"),
                NpdId = GetValueString("NPDID"),
                Blocks = GetStringArray(GetValue("Block numbers")),
                AreaSection = GetValueString("Area section"),
                Region = GetValueString("Region"),
                PageNumber = GetInt(GetValue("Page number BD Book")),
                DateUpdated = GetValueString("Date last updated"),
                UpdateInfo = GetValueString("Info for most recent update"),

                WellType = GetWellType(),
                DorvorioId = contentId
            };
        }
    }
}
