/*
 * Builds a stack of coloured bars for one wellbore's stratigraphy. For the unit type chosen by
 * Display, it takes each litho-, chrono- or sequence-stratigraphic unit that overlaps the wellbore
 * interval. It clips that unit to the interval and makes one bar per unit, labelled with the
 * unit's name and its length in metres. dictGraphs links every step: CalculateBarSize rescales all
 * bars after each add, SortBars stacks them, and CheckDisplayFilterRange may then drop all but the
 * first or last bar. If no unit qualifies, a grey "No data" bar is shown instead.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.MonoBehaviours.Map.Content.WellboreBar;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using UnityEngine;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.BelnezaPanel;


namespace Dorvorio.Pres.MonoBehaviours.Map.Content.WellboreBar
{
    public class BarVisualizer : MonoBehaviour
    {
        [SerializeField] private Transform _barStratigraphy;
        [SerializeField] private GameObject _barImage;
        /// <summary>
        /// Maps each bar made by the current CreateWellboreBar call to its clipped length in
        /// metres; it is cleared at the start of each call, so sizing and stacking see only the new
        /// bars.
        /// </summary>
        private Dictionary<BarVisualization, float> dictGraphs = new Dictionary<BarVisualization, float>();

        public void CreateWellboreBar(BelnezaPanel.stratigraphyWellbore str)
        {
            dictGraphs.Clear();
            

            // Destroy is deferred to the end of the frame, so the old bars remain children for the
            // rest of this call, but they are no longer in dictGraphs.
            foreach (Transform child in _barStratigraphy)
                Destroy(child.gameObject);

            // A null wellbore leaves the stack empty, without the No data placeholder.
            if (str == null)
                return;

           

                // Overlap is tested against the interval narrowed by 0.9 at each end, while bar
                // length is clipped to the full interval; e.g. top 1000 and base 1500 are tested
                // as 1000.9..1499.1 but clipped to 1000..1500.
                FloatRange rangeDepth = new FloatRange(str.TopDepth + 0.9f, str.BaseDepth - 0.9f);
                

                // Each case reads a different unit list and name field; a Display value outside
                // these cases adds no bars, so the No data bar appears.
                switch (str.Display)
                {
                    case BelnezaPanel.stratigraphyWellbore.Visualization._Group:
                        foreach (var group in str.lithoStratigraphy.Groups)
                        {
                            if (rangeDepth.Overlaps(group.DepthRange))
                            {
                                string name = group.FormationName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                // Intersection keeps only the part of the unit inside the wellbore
                                // interval; e.g. a group spanning 900..1200 in a 1000..1500
                                // wellbore gives a 200 m bar.
                                CreateAndSetupBar(name, Cliprange.Intersection(group.DepthRange), group.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._Formation:
                        foreach (var formation in str.lithoStratigraphy.Formations)
                        {
                            if (rangeDepth.Overlaps(formation.DepthRange))
                            {
                                string name = formation.FormationName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(formation.DepthRange), formation.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._System:
                        foreach (var system in str.chronoStratigraphy.System)
                        {
                            if (rangeDepth.Overlaps(system.DepthRange))
                            {
                                string name = system.StageName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(system.DepthRange), system.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._Serie:
                        foreach (var serie in str.chronoStratigraphy.Series)
                        {
                            if (rangeDepth.Overlaps(serie.DepthRange))
                            {
                                string name = serie.StageName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(serie.DepthRange), serie.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._Stage:
                        foreach (var stage in str.chronoStratigraphy.Stage)
                        {
                            if (rangeDepth.Overlaps(stage.DepthRange))
                            {
                                string name = stage.StageName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(stage.DepthRange), stage.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._2ndOrder:
                        foreach (var order in str.sequenceStratigraphy.SecondOrder)
                        {
                            if (rangeDepth.Overlaps(order.DepthRange))
                            {
                                string name = order.SequenceName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(order.DepthRange), order.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._3rdOrder:
                        foreach (var order in str.sequenceStratigraphy.ThirdOrder)
                        {
                            if (rangeDepth.Overlaps(order.DepthRange))
                            {
                                string name = order.SequenceName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(order.DepthRange), order.Color);
                            }
                        }

                        break;

                    case BelnezaPanel.stratigraphyWellbore.Visualization._4thOrder:
                        foreach (var order in str.sequenceStratigraphy.FourthOrder)
                        {
                            if (rangeDepth.Overlaps(order.DepthRange))
                            {
                                string name = order.SequenceName;
                                var Cliprange = new FloatRange(str.TopDepth, str.BaseDepth);
                                CreateAndSetupBar(name, Cliprange.Intersection(order.DepthRange), order.Color);
                            }
                        }

                        break;
                }

                if (dictGraphs.Count == 0)
                {
                    NoData();
                }

                // Stacking runs after every bar is sized, and filtering runs last, so any bar that
                // is kept stays at its stacked position.
                SortBars();
                CheckDisplayFilterRange(str);
            
        }

        /// <summary>
        /// Each new bar triggers a resize of all bars so far, because every bar's scale depends on
        /// the sum of all lengths.
        /// </summary>
        private void CreateAndSetupBar(string name, FloatRange depthRange, Color color)
        {
            BarVisualization barVisualization = Instantiate(_barImage, _barStratigraphy).GetComponent<BarVisualization>();

            float metres = depthRange.Range();
            dictGraphs.Add(barVisualization, metres);

            SetLabelAndColor(barVisualization, name, metres, color);
            CalculateBarSize();
        }

        private void SetLabelAndColor(BarVisualization barVisualization, string formationName, float meters, Color color)
        {
            // F0 rounds to whole metres; e.g. 212.6 is shown as "Name | 213m".
            barVisualization.Label.text = $"{formationName} | {meters:F0}m";
            // A MaterialPropertyBlock sets the colour per renderer without creating a material
            // instance; reading the current block first keeps any values already in it.
            var properties = new MaterialPropertyBlock();
            barVisualization.Bar.GetPropertyBlock(properties);
            properties.SetColor("_Color", color);
            barVisualization.Bar.SetPropertyBlock(properties);
        }

        public void SortBars()
        {
            List<GameObject> bars = new List<GameObject>();
            // Keys are walked from the last enumerated to the first, so the first enumerated bar
            // ends up highest.
            for (int j = dictGraphs.Keys.Count - 1; j >= 0; j--)
            {
                var Barsort = dictGraphs.Keys.ElementAt(j);

                bars.Add(Barsort.Bar.gameObject);
            }
            float currentHeight = 0f;
            float spacing = 0.05f;

            foreach (var bar in bars)
            {
                if (bar == null)
                    continue;

                // Height comes from the Z scale set by CalculateBarSize; 2.465 times that is used
                // as half the bar's extent, putting its centre above the running height.
                float barHeight = bar.transform.localScale.z;
                float yPositionIncrement = 2.465f * barHeight;

                if (bar.transform.parent != null)
                {
                    Transform parent = bar.transform.parent;
                    parent.localPosition = new Vector3(
                        parent.localPosition.x,
                        currentHeight + yPositionIncrement,
                        parent.localPosition.z
                    );
                }

                // Advances past the whole bar plus a 0.05 gap; e.g. Z scales 0.2 then 0.5 give y =
                // 0.493 and then 1.036 + 1.2325 = 2.2685.
                currentHeight += yPositionIncrement * 2 + spacing;
            }
        }

        public void CalculateBarSize()
        {
            // Accumulates the sum of all lengths, with each length first floored at 0.2.
            float maxLength = 0f;
            Dictionary<BarVisualization, float> normalizedLengths = new Dictionary<BarVisualization, float>();


            foreach (var kvp in dictGraphs)
            {
                float lengthValue = kvp.Value;
                if (lengthValue < 0.2f)
                {
                    lengthValue = 0.2f;
                }
                maxLength += lengthValue;
                normalizedLengths.Add(kvp.Key, lengthValue);
            }


            // The overall length is the sum times 0.0001, replaced by 1.1 whenever the sum exceeds
            // 1.1; e.g. bars of 300 m and 700 m sum to 1000, so the total becomes 1.1.
            float totalLength = maxLength * 0.0001f;

            if (maxLength > 1.1f)
            {
                totalLength = 1.1f;
            }



            float totalmetres = 0;
            foreach (var barKeyValuePair in normalizedLengths)
            {
                // Each bar gets its share of the total, floored at 0.2: with a total of 1.1, the
                // 300 m bar gets 0.33 and the 700 m bar 0.77, and a lone No data bar gets the full
                // 1.1.
                float scaleZ = totalLength * (barKeyValuePair.Value / maxLength);

                if(scaleZ < 0.2f)
                {
                    scaleZ = 0.2f;
                }
                totalmetres += scaleZ;

                var scale = barKeyValuePair.Key.transform.localScale;

                // Only the Bar child is scaled: X is fixed at 0.2, Y is copied from the
                // BarVisualization's own transform, and Z is the computed length.
                barKeyValuePair.Key.Bar.gameObject.transform.localScale = new Vector3(0.2f, scale.y, scaleZ);
            }
        }

        private void NoData()
        {
            BarVisualization barVisualization = Instantiate(_barImage, _barStratigraphy).GetComponent<BarVisualization>();
            // The placeholder is given 50 so it sizes like any other bar, while its label reads
            // 0m.
            dictGraphs.Add(barVisualization, 50f);

            SetLabelAndColor(barVisualization, "No data", 0f, Color.gray);

            CalculateBarSize();
        }

        private void CheckDisplayFilterRange(BelnezaPanel.stratigraphyWellbore stratigraphy)
        {
            // "upper" keeps only the first enumerated bar, "lower" only the last, and allZones
            // keeps them all; destroyed bars still remain as entries in dictGraphs.
            switch (stratigraphy.DisplayFilterRange)
            {
                case BelnezaPanel.stratigraphyWellbore.VisualizationZones.upper:
                    int iterateUper = 0;
                    foreach (var graph in dictGraphs)
                    {
                        if (iterateUper > 0)
                        {
                            Destroy(graph.Key.gameObject);
                        }
                        iterateUper++;
                    }

                    goto case BelnezaPanel.stratigraphyWellbore.VisualizationZones.allZones;


                case BelnezaPanel.stratigraphyWellbore.VisualizationZones.lower:
                    int iterateLower = 0;
                    foreach (var graph in dictGraphs)
                    {
                        if (iterateLower < (dictGraphs.Count) - 1)
                        {
                            Destroy(graph.Key.gameObject);
                        }
                        iterateLower++;
                    }

                    goto case BelnezaPanel.stratigraphyWellbore.VisualizationZones.allZones;
                case BelnezaPanel.stratigraphyWellbore.VisualizationZones.allZones:
                    break;
            }
        }
    }

    
}
