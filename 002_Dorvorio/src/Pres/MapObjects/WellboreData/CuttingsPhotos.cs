using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The cuttings photo strips (white and UV light) attached to a wellbore. Nothing is fetched
    /// until Load is called.
    /// </summary>
    public class CuttingsPhotos
    {
        private readonly Wellbore _wellbore;
        private readonly List<CuttingsImageStrip> _strips = new List<CuttingsImageStrip>();

        public IEnumerable<CuttingsImageStrip> Strips => _strips;
        public bool HasData => _strips.Count > 0;

        public CuttingsPhotos(Wellbore wellbore)
        {
            _wellbore = wellbore;
        }

        /// <summary>
        /// onStripLoaded runs once for every strip found; strips already held are kept.
        /// </summary>
        public void Load(Action<CuttingsImageStrip> onStripLoaded)
        {
            DataManagerFactory.GetWellLogManager().GetCuttingsImageStripFromCloud(_wellbore.ContentId, strip =>
            {
                _strips.Add(strip);
                onStripLoaded?.Invoke(strip);
            });
        }
    }
}
