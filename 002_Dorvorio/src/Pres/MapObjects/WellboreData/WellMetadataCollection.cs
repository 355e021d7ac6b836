using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Models.NPD.Wells;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The well data records of one wellbore (cores, core photos, casings, chronostratigraphy).
    /// Nothing is fetched until Load; each record goes to the collection its Type names.
    /// </summary>
    public class WellMetadataCollection
    {
        public string WellboreName { get; }
        public Guid WellboreId { get; }

        public Cores Cores { get; } = new Cores();
        public CorePhotos CorePhotos { get; } = new CorePhotos();
        public Casings Casings { get; } = new Casings();
        public ChronoStratigraphies ChronoStratigraphies { get; } = new ChronoStratigraphies();

        public WellMetadataCollection(string wellboreName, Guid wellboreId)
        {
            WellboreName = wellboreName;
            WellboreId = wellboreId;
        }

        /// <summary>
        /// onLoaded runs after the records are set; onFailed when the wellbore has none or the
        /// request fails.
        /// </summary>
        public void Load(Action onLoaded, Action onFailed)
        {
            DataManagerFactory.GetWellsManager().GetWellMetadataFromCloud(WellboreId, records =>
            {
                foreach (var record in records)
                {
                    GetTarget(record.Type)?.SetData(record);
                }
                onLoaded?.Invoke();
            }, onFailed);
        }

        /// <summary>
        /// "Core Photos" and "CorePhoto" go to the photos, other names holding "core" to the cores,
        /// "casing" to the casings and "chrono" to the stratigraphy (any case); others are skipped.
        /// </summary>
        private IWellMetadataObject GetTarget(string type)
        {
            var name = (type ?? string.Empty).ToLowerInvariant();
            if (name.Contains("photo")) return CorePhotos;
            if (name.Contains("core")) return Cores;
            if (name.Contains("casing")) return Casings;
            if (name.Contains("chrono")) return ChronoStratigraphies;
            return null;
        }
    }
}
