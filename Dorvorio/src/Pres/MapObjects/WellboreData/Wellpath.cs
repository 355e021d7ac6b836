using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Models.Wellpath;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The trajectory of a wellbore as UTM points (x, y, z with z negative below sea level), asked
    /// from the content service when made. Until it arrives, or for a well with no trajectory,
    /// there are no points.
    /// </summary>
    public class Wellpath
    {
        private readonly Wellbore _wellbore;
        private Vector3[] _points = System.Array.Empty<Vector3>();

        public IEnumerable<Vector3> Points => _points;
        public float DepthTop => _points.Length > 0 ? _points[0].z : 0f;
        public float DepthBottom => _points.Length > 0 ? _points[_points.Length - 1].z : 0f;

        public Wellpath(Wellbore wellbore)
        {
            _wellbore = wellbore;
            var manager = DataManagerFactory.GetWellpathManager();
            manager.OnWellpathLoaded += OnWellpathLoaded;
            manager.GetWellpathFromCloud(wellbore.ContentId);
        }

        /// <summary>
        /// The manager reports every loaded wellpath, so only the one named like this wellbore is
        /// taken.
        /// </summary>
        private void OnWellpathLoaded(IWellpathRaw raw)
        {
            if (raw.Wellbore != _wellbore.Name.Value)
                return;

            DataManagerFactory.GetWellpathManager().OnWellpathLoaded -= OnWellpathLoaded;
            _points = raw.X.Select((x, i) => new Vector3((float) x, (float) raw.Y[i], (float) raw.Z[i])).ToArray();
            _wellbore.OnPropertiesUpdated?.Invoke();
        }
    }
}
