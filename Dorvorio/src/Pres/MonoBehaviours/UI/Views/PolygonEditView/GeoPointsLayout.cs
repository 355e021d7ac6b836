/*
 * Fills a table of GeoPositionInput rows from a geo-point object's points. The whole list is
 * rebuilt whenever that object reports a change to its point collection. Init moves the
 * subscription from the previously assigned object to the new one, so one source drives the table
 * at a time.
 */
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView {
    public class GeoPointsLayout : AbstractTableViewLayout<GeoPoint, GeoPositionInput> {
        internal const float CellHeight = 24;
        private AbstractGeoPointObject _geoPoints;

        public GeoPointsLayout Init(AbstractGeoPointObject geoPoints) {
            RedrawList();
            
            if (_geoPoints != null) {
                _geoPoints.OnPointsCollectionChanged -= RedrawList;
            }

            _geoPoints = geoPoints;
            if (geoPoints != null) {
                geoPoints.OnPointsCollectionChanged += RedrawList;
                RedrawList();
            }
            
            return this;
        }

        public void SetTheme(IUiStyle style) {
            StyleTableView(style);
        }

        private void RedrawList() {
            if (_geoPoints == null) return;
            
            SetLayout(_geoPoints.Points.ToList());
            // The row count sets the table's height, so the parent's layout is flagged for rebuild
            // to make surrounding elements follow.
            LayoutRebuilder.MarkLayoutForRebuild(RectTr.parent.RectTr());
        }

        protected override float GetRowHeight(int index) {
            // Every row gets the same height of 24, whatever its index.
            return CellHeight;
        }
    }
}
