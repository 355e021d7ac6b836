/*
 * Manages the charts in the graph area of a graph panel. It instantiates chart prefabs under
 * GraphsParent and keeps them in GraphList, and it records in AttributesAndGraphTypes the
 * attribute-and-chart-type tuple each chart was built from. AddGraph builds one chart through
 * CreateANewGraph and CreateGraph and records its tuple. RefreshGraphs builds charts from the
 * tuples already recorded. Both then push the right panel's reservoir texts into every chart as
 * threshold lines. ModifyGraph and RemoveGraph use a chart's position in GraphList as its position
 * in AttributesAndGraphTypes, so they rely on both lists holding matching entries in the same
 * order. The layout methods either resize the grid cells or stretch one chart in a full-size
 * parent, and then raise OnGraphsResized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using E2C;
using E2C.ChartBuilder;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel.D3;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Generic.Plotting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    public class GraphPanelContent : MonoBehaviour
    {
        /// <summary>
        /// Charts in the order they were created; CreateGraph appends here, and RemoveGraph and
        /// DestroyGraphs take charts out.
        /// </summary>
        public List<ChartComponent> GraphList { get; private set; } = new();
        /// <summary>
        /// Each tuple holds the x attribute names, the y attribute names and the chart type; the
        /// first y name becomes the chart title.
        /// </summary>
        public List<(string[], string[], E2Chart.ChartType)> AttributesAndGraphTypes { get; private set; } = new();

        public TMP_Text DefaultText;

        public ChartComponent chartComponentPrefab;

        public Transform GraphsParent;
        public ScrollRect GraphsScrollRect;
        public Transform GraphsFullSizeParent;
        public Transform GraphsNormalSizeParent;

        public CreateNewGraph CreateNewGraph;

        public TMP_Text[] MenusText;
        public GameObject ZoneCaseLoadingBar;

        public Action OnGraphsResized;
        public Action OnShowMultipleAttributesPopup;

        public void CreateGraph(E2Chart.ChartType chartType, List<string> categories,
            List<E2ChartData.Series> series, string title,
            List<IPlottableAttributeValue> possibleAttributes, BaseGraphPanel graphPanel,
            string[] xAttributes = null, string[] yAttributes = null, List<E2ChartCustomLabels.CustomLabelInfo> listCustomLabelInfo = null)
        {
            var prefabInstance = Instantiate(chartComponentPrefab, GraphsParent);
            // The new chart takes the create-graph control's sibling index, which pushes that
            // control one slot later, so when both share a parent new charts land just before it.
            var siblingIndex = CreateNewGraph.RectTr().GetSiblingIndex();
            prefabInstance.RectTr().SetSiblingIndex(siblingIndex);

            prefabInstance.GraphPanelContent = this;
            prefabInstance.Init(graphPanel, title, possibleAttributes, chartType);
            // The last argument is true only when the owning panel is a ProspectPlotPanel.
            prefabInstance.LoadDataIntoChart(chartType, categories, series, title, xAttributes, yAttributes, listCustomLabelInfo, graphPanel is Panels.ProspectPlotPanel.ProspectPlotPanel );

            GraphList.Add(prefabInstance);
        }

        public void RefreshGraphs(
            Func<(string[], string[], E2Chart.ChartType), ZonesGraphData> getWellzoneGraphData,
            List<IPlottableAttributeValue> possibleAttributes, BaseGraphPanel graphPanel)
        {
            // Loops over a copy so that a change to AttributesAndGraphTypes while charts are being
            // built cannot invalidate the enumerator, which would throw.
            var attributesGraphTypeCopy = new List<(string[], string[], E2Chart.ChartType)>(AttributesAndGraphTypes);
            foreach (var attributeTuple in attributesGraphTypeCopy)
            {
                CreateANewGraph(attributeTuple, getWellzoneGraphData,
                    possibleAttributes, graphPanel);
            }
            
            // Threshold lines are applied after the loop, because UpdateThresholdLines only
            // reaches charts that are already in GraphList.
            UpdateThresholdLines(graphPanel.RightPanel.TopReservoirInputField.text, graphPanel.RightPanel.BaseReservoirInputField.text);
        }

        public void CreateANewGraph((string[], string[], E2Chart.ChartType) chartTuple,
            Func<(string[], string[], E2Chart.ChartType), ZonesGraphData> getWellzoneGraphData,
            List<IPlottableAttributeValue> possibleAttributes, BaseGraphPanel graphPanel)
        {
            var zonesGraphData = getWellzoneGraphData(chartTuple);
            // A null result from the callback becomes an empty ZonesGraphData, so a chart is still
            // created, just without data.
            zonesGraphData ??= new ZonesGraphData();

            string title = "No title";
            // A null or empty y array gives "No title".
            if (chartTuple.Item2 is { Length: > 0 })
                title = chartTuple.Item2[0];
            
            // Bar charts take Series and every other chart type takes ScatterSeries; Item1 and
            // Item2 are passed on as the x and y attribute arrays.
            CreateGraph(chartTuple.Item3, zonesGraphData.Categories,
                chartTuple.Item3 == E2Chart.ChartType.BarChart ? zonesGraphData.Series : zonesGraphData.ScatterSeries,
                title, possibleAttributes, graphPanel, chartTuple.Item1, chartTuple.Item2, zonesGraphData.CustomLabels);
        }

        public void AddGraph((string[], string[], E2Chart.ChartType) chartTuple,
            Func<(string[], string[], E2Chart.ChartType), ZonesGraphData> getWellzoneGraphData,
            List<IPlottableAttributeValue> possibleAttributes, BaseGraphPanel graphPanel)
        {
            CreateANewGraph(chartTuple, getWellzoneGraphData, possibleAttributes, graphPanel);
            
            // The tuple is appended right after the chart is appended to GraphList, so both land
            // at the end of their lists.
            AttributesAndGraphTypes.Add(chartTuple);
            UpdateThresholdLines(graphPanel.RightPanel.TopReservoirInputField.text, graphPanel.RightPanel.BaseReservoirInputField.text);
        }

        public void ModifyGraph(ChartComponent chartComponent ,(string[], string[], E2Chart.ChartType) chartTuple)
        {
            // IndexOf returns -1 for a chart that is not in GraphList, and the indexer then throws
            // ArgumentOutOfRangeException.
            var ind = GraphList.IndexOf(chartComponent);
            AttributesAndGraphTypes[ind] = chartTuple;
        }

        public void ShowUncertainty(bool show)
        {
            foreach (ChartComponent graph in GraphList)
            {
                graph.ShowUncertaintyLines(show);
                graph.AdjustUncertaintyLines();
            }
        }
        
        public void ShowMode(bool show)
        {
            foreach (ChartComponent graph in GraphList)
            {
                graph.ShowModeValue(show);
                graph.AdjustUncertaintyLines();
            }
        }

        public void DestroyGraphs()
        {
            // Select is lazy, and the loop enumerates it before Clear runs, so every chart is
            // reached. Unity's Destroy takes effect at the end of the frame, while the list is
            // emptied at once.
            var children = GraphList.Select(x => x.transform);
            foreach (var child in children)
            {
                Destroy(child.gameObject);
            }
            GraphList.Clear();
        }

        public void RemoveGraph(ChartComponent graph)
        {
            // The index is read while the chart is still in GraphList, and the tuple at that
            // position is removed first. An unknown chart gives -1, and RemoveAt then throws.
            var ind = GraphList.IndexOf(graph);
            AttributesAndGraphTypes.RemoveAt(ind);
            GraphList.Remove(graph);
            Destroy(graph.gameObject);
        }

        private void UpdateThresholdLines(string topReservoir, string baseReservoir)
        {
            foreach (var graph in GraphList)
            {
                // Slot 0 receives the top reservoir text and slot 1 the base text; the raw input
                // field text is passed through unchanged.
                graph.SetReservoirInputFieldEndEdit(topReservoir, 0);
                graph.SetReservoirInputFieldEndEdit(baseReservoir, 1);
            }
        }

        /// <summary>
        /// In editing mode only the first chart under GraphsFullSizeParent is stretched to fill its
        /// parent. Otherwise the grid is pinned to the top and its cell size is derived from the
        /// available width.
        /// </summary>
        public void AdjustGraphsSize(bool isEditing, GridLayoutGroup gridLayoutGroup, int graphsPerRow, Vector2 minCellSize, float graphsAspectRatio)
        {
            if (isEditing)
            {
                // With no maximized chart there is nothing to stretch, and OnGraphsResized is not
                // raised.
                if(GraphsFullSizeParent.childCount <= 0) return;

                var fullChart = GraphsFullSizeParent.GetChild(0).GetComponent<ChartComponent>();
                ExpandRectTransform(fullChart.gameObject.RectTr());
                ExpandRectTransform(fullChart.CurrentGraph.gameObject.RectTr());
                ExpandRectTransform(fullChart.ChartCombiner.gameObject.RectTr());
                // charts[0] and charts[1] must both exist, or the indexing throws.
                ExpandRectTransform(fullChart.ChartCombiner.charts[0].RectTr());
                ExpandRectTransform(fullChart.ChartCombiner.charts[1].RectTr());
            }
            else
            {
                var rectTransform = gridLayoutGroup.GetComponent<RectTransform>();
                // The anchors stretch along the top edge and the pivot sits at the top left, so
                // the grid grows downward.
                rectTransform.anchorMin = new Vector2(0, 1.0f);
                rectTransform.anchorMax = new Vector2(1, 1.0f);
                rectTransform.pivot = new Vector2(0, 1.0f);
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);

                var totalWidth = GraphsParent.RectTr().rect.width - gridLayoutGroup.padding.left - gridLayoutGroup.padding.right;

                // Clamped to 1 so that a zero or negative count cannot cause a division by zero.
                graphsPerRow = Mathf.Max(graphsPerRow, 1);
                var totalVerticalSpacing = (graphsPerRow - 1) * gridLayoutGroup.spacing.x;
                // Example: a width of 1000 with padding 10 and 10 leaves 980. Three per row with
                // spacing 10 removes 20, giving cells 320 wide, and an aspect ratio of 1.6 makes
                // them 200 tall.
                var cellWidth = (totalWidth - totalVerticalSpacing) / graphsPerRow;
                var cellHeight = cellWidth / graphsAspectRatio;

                // If either side falls below the minimum, the width snaps to minCellSize.x and the
                // height is computed again from the aspect ratio, so it can still be below
                // minCellSize.y. With a minimum of (400, 250), the example above becomes 400 by
                // 250.
                if (cellWidth < minCellSize.x || cellHeight < minCellSize.y)
                {
                    cellWidth = minCellSize.x;
                    cellHeight = cellWidth / graphsAspectRatio;
                }
                
                // True whenever the width is within 0.1 of the minimum, whether it was snapped or
                // computed that way.
                bool constrainX = Math.Abs(cellWidth - minCellSize.x) < 0.1f;
                gridLayoutGroup.cellSize = new Vector2(cellWidth, cellHeight);
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                gridLayoutGroup.constraintCount = graphsPerRow;
                
                if (constrainX)
                {
                    // Sets the grid's width to hold every column at minimum size; the example
                    // gives 400*3 + 20 + 10 + 10 = 1240.
                    var neededWidth = gridLayoutGroup.cellSize.x * graphsPerRow + totalVerticalSpacing + gridLayoutGroup.padding.left + gridLayoutGroup.padding.right;
                    var gridTransform = gridLayoutGroup.GetComponent<RectTransform>();
                    gridTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, neededWidth);
                }
                
                GraphList.ForEach(graph =>
                {
                    graph.UpdateChart();
                });
            }
            
            OnGraphsResized?.Invoke();
        }

        /// <summary>
        /// childIndex is the sibling slot under GraphsParent that a restored chart goes back to.
        /// </summary>
        public void SetGraphSize(ChartComponent newChartComponent, bool maxSize, int childIndex)
        {
            if (maxSize)
            {
                GraphsFullSizeParent.gameObject.SetActive(true);
                newChartComponent.RectTr().SetParent(GraphsFullSizeParent);
                newChartComponent.ButtonMinimizeSize.gameObject.SetActive(true);
                newChartComponent.ButtonMaximizeSize.gameObject.SetActive(false);
                // The coroutine runs on InputHandler.Instance, so it depends on that object
                // staying active. Its code up to the first yield runs immediately, before the
                // normal-size parent is hidden.
                InputHandler.Instance.StartCoroutine(AdjustGraphRectTr(maxSize, newChartComponent));
                GraphsNormalSizeParent.gameObject.SetActive(false);
            }
            else
            {
                GraphsNormalSizeParent.gameObject.SetActive(true);
                // A restored chart goes back under GraphsParent, not under GraphsNormalSizeParent.
                newChartComponent.RectTr().SetParent(GraphsParent);
                newChartComponent.RectTr().SetSiblingIndex(childIndex);
                newChartComponent.ButtonMinimizeSize.gameObject.SetActive(false);
                newChartComponent.ButtonMaximizeSize.gameObject.SetActive(true);
                InputHandler.Instance.StartCoroutine(AdjustGraphRectTr(maxSize, newChartComponent));
                GraphsFullSizeParent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stretches the rect to fill its parent exactly, with zero margins.
        /// </summary>
        public void ExpandRectTransform(RectTransform rectTransform)
        {
            rectTransform.anchorMin = new Vector2(0f, 0f);
            rectTransform.anchorMax = new Vector2(1f, 1f);
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Only the maximize path stretches the rect chain. Both paths turn off the first chart's
        /// tooltip for the short wait, then redraw and raise OnGraphsResized.
        /// </summary>
        IEnumerator AdjustGraphRectTr(bool maxSize, ChartComponent newChartComponent)
        {
            if (maxSize)
            {
                ExpandRectTransform(newChartComponent.gameObject.RectTr());
                ExpandRectTransform(newChartComponent.CurrentGraph.gameObject.RectTr());
                ExpandRectTransform(newChartComponent.ChartCombiner.gameObject.RectTr());
                ExpandRectTransform(newChartComponent.ChartCombiner.charts[0].RectTr());
                ExpandRectTransform(newChartComponent.ChartCombiner.charts[1].RectTr());
            }

            //this is a bit hacky, but we need to wait for the tooltip to be enabled again, otherwise it adjusts wrongly
            if (newChartComponent.ChartCombiner != null)
                newChartComponent.ChartCombiner.charts[0].chartOptions.tooltip.enable = false;

            // Resumes after 0.01 seconds of scaled time, after the layout changes made above.
            yield return new WaitForSeconds(0.01f);

            if (newChartComponent.ChartCombiner != null)
                newChartComponent.ChartCombiner.charts[0].chartOptions.tooltip.enable = true;

            if (maxSize)
            {
                newChartComponent.UpdateChart();
            }
            else
            {
                // Every ChartComponent child of GraphsParent is redrawn, not only the restored
                // one; children without one are skipped.
                foreach (Transform child in GraphsParent)
                {
                    if (child.GetComponent<ChartComponent>() != null)
                    {
                        child.GetComponent<ChartComponent>().UpdateChart();
                    }
                }
            }

            OnGraphsResized?.Invoke();
        }
        
        public void ShowLoadingBar(bool show)
        {
            ZoneCaseLoadingBar.SetActive(show);
        }

        public void SetTheme(IUiStyle style)
        {
            DefaultText.StyleText(TextType.Menu);
            GraphsScrollRect.StyleScrollRect(style);
            CreateNewGraph.SetTheme(style);
            foreach (var text in MenusText)
            {
                text.StyleText(TextType.Menu);
            }
            foreach(var graph in GraphList)
                graph.SetTheme(style);
        }
    }
}
