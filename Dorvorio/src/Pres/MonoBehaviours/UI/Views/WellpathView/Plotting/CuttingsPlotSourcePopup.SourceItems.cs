/*
 * Maps a cuttings plot source to its list item. GetFixedItem picks one of the popup's fixed items
 * by item type and, for lithotypes and minerals, by input type or log type, returning null when
 * none fits. CreatePlotItemUi then falls back to a pooled generic item and records it in
 * _activeGenericItems.
 */
using System;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    public partial class CuttingsPlotSourcePopup
    {
        /// <summary>
        /// The fixed item a cuttings source belongs to, by item type, input type and log type; a
        /// QEMSCAN raw table (file name holding "_RAW_") is the detailed mineral list. Any other
        /// source gets a pooled item under "Other", labelled with its type and file.
        /// </summary>
        PlotSourceItemUi CreatePlotItemUi(PlotSource source)
        {
            // Fixed items are returned as they are, shared by every matching source, and are not
            // added to _activeGenericItems; only pooled items are tracked there.
            var fixedItem = GetFixedItem(source);
            if (fixedItem != null)
                return fixedItem;

            // The null-forgiving operator assumes _itemsPool is already set whenever a source has
            // no fixed item.
            var item = _itemsPool!.Get();
            item.PlotType = source.ItemType;
            item.Label = $"{PlotUtility.Name(source.ItemType)} ({source.FileData.FileName})";
            _activeGenericItems.Add(item);
            return item;
        }

        PlotSourceItemUi? GetFixedItem(PlotSource source)
        {
            switch (source.ItemType)
            {
                case PlotItemType.MajorElement: return _majorElements;
                case PlotItemType.TraceElement: return _traceElements;
                case PlotItemType.RatioElement: return _elementRatios;
                case PlotItemType.Organic: return _toc;
                case PlotItemType.Gamma: return _gammaRayByLithotypes;
                // Lithotype sources are told apart by input type; any other input type returns
                // null and ends up in the generic pool.
                case PlotItemType.Lithotype:
                    switch (source.InputType)
                    {
                        case PlotInputType.LithotypeByCutNumber: return _lithotypeNumCut;
                        case PlotInputType.LithotypeByCutSize: return _lithotypeCutDiameter;
                        case PlotInputType.LithotypeByCutSizePercentage: return _lithotypeVolumePercentage;
                        default: return null;
                    }
                case PlotItemType.Mineral:
                    switch (source.FileData.Type)
                    {
                        case LogType.Xrd: return _xrd;
                        case LogType.SpecCam: return _specCam;
                        case LogType.QemScan:
                            // The input type is checked before the file name, so a
                            // MainMineralsByLithotype or GrainSizeByLithotype source goes to its
                            // own item even when its file name holds _RAW_.
                            if (source.InputType == PlotInputType.MainMineralsByLithotype) return _mainMineralsByLithoptypes;
                            if (source.InputType == PlotInputType.GrainSizeByLithotype) return _averegeGrainSizeByLithotypes;
                            // A null file name counts as empty and gives _groupMinerals. The match
                            // ignores case, so well_raw_01.csv gives _detailedMineralList.
                            return (source.FileData.FileName ?? string.Empty).IndexOf("_RAW_", StringComparison.OrdinalIgnoreCase) >= 0
                                ? _detailedMineralList
                                : _groupMinerals;
                        default: return null;
                    }
                default: return null;
            }
        }
    }
}
