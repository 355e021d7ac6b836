using System.Globalization;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView
{
    /// <summary>
    /// Row of the coordinates table: the latitude and longitude of one point, editable, and a
    /// button deleting the point.
    /// </summary>
    public class GeoPositionInput : TableViewRow<GeoPoint>
    {
        [SerializeField] private TMP_InputField _latitudeInput;
        [SerializeField] private TMP_InputField _longitudeInput;
        [SerializeField] private Button _deleteButton;

        private GeoPoint _point;

        public override void Init(GeoPoint point)
        {
            // Rows are reused, so the previous point stops updating this row.
            if (_point)
                _point.OnPositionUpdate -= SyncTexts;

            _point = point;
            point.GeoPositionInput = this;
            point.OnPositionUpdate += SyncTexts;
            SyncTexts();

            _latitudeInput.onEndEdit.RemoveAllListeners();
            _latitudeInput.onEndEdit.AddListener(_ => ApplyTexts());
            _longitudeInput.onEndEdit.RemoveAllListeners();
            _longitudeInput.onEndEdit.AddListener(_ => ApplyTexts());

            // The edit view's rule (a point can be deleted while more than three remain) holds from
            // the moment the row is bound; the view applies it again on each change.
            var geoPoints = point.GetComponentInParent<AbstractGeoPointObject>();
            SetCanDelete(geoPoints.Points.Count() > 3);
            _deleteButton.onClick.RemoveAllListeners();
            _deleteButton.onClick.AddListener(() => geoPoints.RemovePoint(point));
        }

        public void SetCanDelete(bool canDelete)
        {
            _deleteButton.interactable = canDelete;
        }

        public override void SetTheme(IUiStyle style)
        {
            _latitudeInput.StyleInputField(style, false);
            _longitudeInput.StyleInputField(style, false);
            _deleteButton.SetSelectableColors(SelectableStyle.Icon);
        }

        private void SyncTexts()
        {
            _latitudeInput.SetTextWithoutNotify(_point.GeoPosition.x.ToString("F6", CultureInfo.InvariantCulture));
            _longitudeInput.SetTextWithoutNotify(_point.GeoPosition.y.ToString("F6", CultureInfo.InvariantCulture));
        }

        /// <summary>Text that is not a number puts the point's position back in the fields.</summary>
        private void ApplyTexts()
        {
            if (double.TryParse(_latitudeInput.text, NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude) &&
                double.TryParse(_longitudeInput.text, NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                _point.SetGeoPosition(new Vector2d(latitude, longitude));
                return;
            }

            SyncTexts();
        }
    }
}
