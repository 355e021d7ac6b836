/*
 * Holds one wellbore's trajectory: measured depth with matching x, y and z samples, plus kelly
 * bushing, total depth, datum, UTM zone and a history of text events. Constructors set the kelly
 * bushing before calling SetData, which validates the arrays and derives TvdRkb from z.
 * AvgDepthStep and ToString read the stored arrays and TD. NoneExisting stands for a wellbore
 * without trajectory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Models.Wellpath
{
    [Serializable]
    public class WellpathRaw : IWellpathRaw
    {
        private string _wellbore = "Unknown";
        private double _kellyBushing = 0;
        private double[] _measuredDepth = new double[] { };
        private double[] _x = new double[] { };
        private double[] _y = new double[] { };
        private double[] _z = new double[] { };
        private double[] _tvdRkb = new double[] { };
        private string _geodeticDatum = "UnknownDatum";
        private int _utmZone = 0;
        private IList<string> _history;
        /// <summary>
        /// False only for instances from the private constructor, such as NoneExisting, until
        /// SetData turns it on.
        /// </summary>
        public bool HasTrajectoryData { get; private set; } 

        private WellpathRaw()
        {
            HasTrajectoryData = false;
        }

        public WellpathRaw(string wellbore, double kellyBushing, double[] measuredDepth, double[] x, double[] y, double[] z,
            string geodeticDatum, int utmZone)
        {
            Wellbore = wellbore;
            KellyBushing = kellyBushing;
            // Without a separate total depth, TD is the last measured depth.
            SetData(measuredDepth, (measuredDepth != null)? measuredDepth.LastOrDefault():0, x, y, z);
            GeodeticDatum = geodeticDatum;
            UtmZone = utmZone;
            HasTrajectoryData = true;
        }

        public WellpathRaw(string wellbore, double kellyBushing, double td, double[] measuredDepth, double[] x, double[] y, double[] z,
            string geodeticDatum, int utmZone, string history)
        {
            Wellbore = wellbore;
            KellyBushing = kellyBushing;
            SetData(measuredDepth, td, x, y, z);
            GeodeticDatum = geodeticDatum;
            UtmZone =  utmZone;
            AddHistory(history);
            HasTrajectoryData = true;
        }

        /// <summary>
        /// All four arrays must be non-null and as long as mdepth, else ArgumentException, and the
        /// caller's arrays are kept, not copied. TvdRkb is computed here from the current
        /// KellyBushing, so setting KellyBushing later leaves it unchanged: KellyBushing 25 and z
        /// 1000 give 975. It returns true whenever it doesn't throw.
        /// </summary>
        public bool SetData(double[] mdepth, double td, double[] x, double[] y, double[] z)
        {
            if(mdepth==null || x==null || y==null || z==null)
            {
                throw new ArgumentException("Error: One or more positional arrays (md, x, y, z) for wellbore " + Wellbore + " are missing (null)");
            }
            
            var numPts = mdepth.Length;

            if (x.Length != numPts || y.Length != numPts || z.Length != numPts)
            {
                throw new ArgumentException("Error: Not all positional logs (md, x, y, z) for wellbore " + Wellbore + " have same number of samples as MD log");
            }

            TD = td;
            _measuredDepth = mdepth;
            _x = x;
            _y = y;
            _z = z;
            _tvdRkb = new double[_z.Length];
            for (var i = 0; i < _tvdRkb.Length; i++)
            {
                _tvdRkb[i] = _z[i] - KellyBushing;
            }

            var isSuccess = true;
            HasTrajectoryData = true;
            return isSuccess;
        }

        public string Wellbore
        {
            get => _wellbore;
            set => _wellbore = value;
        }

        public double KellyBushing
        {
            get => _kellyBushing;
            set => _kellyBushing = value;
        }

        public double[] Md =>_measuredDepth;
        public double[] X => _x;
        public double[] Y => _y;
        public double[] Z => _z;
        public double[] TvdRkb => _tvdRkb;

        /// <summary>
        /// Returns the z array itself, the same one Z exposes.
        /// </summary>
        public double[] TvdMsl
        {
            get { return _z; }
        }

        public double TD { get; private set; }

        /// <summary>
        /// Spreads TD minus the first depth over the sample gaps: Md {0, 10, 20, 30} with TD 30
        /// gives 30 / 3 = 10. Fewer than two samples give 0.
        /// </summary>
        public double AvgDepthStep
        {
            get
            {
                var avgStep = 0.0;
                var lastIndex = Md.Length - 1;
                if (lastIndex > 0)
                {
                    avgStep = (TD - Md[0]) / lastIndex;
                }
                return avgStep;
            }
        }

        public string[] HistoryLog
        {
            // A copy of the events, or a single empty string when none were added.
            get => (_history != null)? _history.ToArray(): new[] {""};
        }

        public void AddHistory(string newEvent)
        {
            // Null or empty events are ignored, and the list is created on the first real one.
            if (newEvent == null || newEvent.Equals(string.Empty))
            {
                return;
            }

            if (_history == null)
            {
                _history = new List<string>();
            }

            _history.Add(newEvent);     
        }

        /// <summary>
        /// GeodeticDatum and UtmZone are set only by the constructors.
        /// </summary>
        public string GeodeticDatum
        {
            get => _geodeticDatum;
            private set => _geodeticDatum = value;
        }

        public int UtmZone
        {
            get => _utmZone;
            private set => _utmZone = value;
        }

        public override string ToString()
        {
            return string.Format("Wellpath for {0}: Kb={1}, TD={2}, NumPts={3}", Wellbore, KellyBushing, TD, Md.Length);
        }

        
        /// <summary>
        /// One shared instance with the field defaults: Unknown wellbore, empty arrays, zone 0 and
        /// no trajectory data.
        /// </summary>
        public static IWellpathRaw NoneExisting = new WellpathRaw();
    }
}
