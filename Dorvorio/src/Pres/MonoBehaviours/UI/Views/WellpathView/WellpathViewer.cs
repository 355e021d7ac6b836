using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    /// <summary>
    /// One wellbore shown in the well view, with the lab (cuttings) logs attached to it: its path
    /// as a line in the UTM scene (x easting, y depth, z northing, scaled by
    /// ContentManager.UtmScaleFactor) and its CPI log as a line along the path over the log's
    /// depths, both drawn again when the wellbore's path or log arrives.
    /// </summary>
    public class WellpathViewer : MonoBehaviour
    {
        /// <summary>
        /// One line of the hover tooltip: a name, its value text and a colour swatch.
        /// </summary>
        public struct TooltipData
        {
            public string Name;
            public string Value;
            public Color Color;
        }

        private LineRenderer _path;
        private LineRenderer _cpiLog;

        public Wellbore Wellbore { get; private set; }
        public ICpiLog CpiLog => Wellbore.CpiLog.LogContent;
        public LogInfoCollection LanmedexData { get; private set; }
        public IEnumerable<PlotSource> LanmedexPlotSources => LanmedexData.PlotSources;

        public WellpathViewer Init(Wellbore wellbore)
        {
            Wellbore = wellbore;
            name = wellbore.Name.Value;
            _path = gameObject.AddComponent<LineRenderer>();
            _cpiLog = new GameObject("CPI log").AddComponent<LineRenderer>();
            _cpiLog.transform.SetParent(transform);
            _cpiLog.gameObject.SetActive(false);
            wellbore.OnPropertiesUpdated += Draw;
            Draw();
            return this;
        }

        private void Draw()
        {
            var points = Wellbore.Wellpath.Points.ToArray();
            SetLine(_path, points);
            // The log's depths are taken as metres below sea level on the path.
            var log = CpiLog as AbstractLog;
            _cpiLog.gameObject.SetActive(points.Length > 0 && log != null && log.HasData);
            if (_cpiLog.gameObject.activeSelf)
                SetLine(_cpiLog, WellpathExtensions.GetPathAtDepth(points, -log.DepthRange.From, -log.DepthRange.To));
        }

        private static void SetLine(LineRenderer line, Vector3[] utmPoints)
        {
            var scale = ContentManager.UtmScaleFactor;
            line.positionCount = utmPoints.Length;
            line.SetPositions(utmPoints.Select(p => new Vector3(p.x * scale, p.z * scale, p.y * scale)).ToArray());
        }

        private void OnDestroy()
        {
            if (Wellbore != null)
                Wellbore.OnPropertiesUpdated -= Draw;
        }
    }
}
