// Stand-in for the Mapbox Unity SDK: the forward geocoder (Mapbox.Geocoding, Mapbox.Examples). Geocoding
// is an outside web service: the stand-in answers every query with no places.
using System;
using System.Collections.Generic;
using Mapbox.Geocoding;
using Mapbox.Utils;
using TMPro;
using UnityEngine;

namespace Mapbox.Geocoding
{
    public class ForwardGeocodeResponse
    {
        public List<Feature> Features { get; set; } = new List<Feature>();
    }

    /// <summary>One place found by the geocoder: name, centre (lat, lon) and bounds if it has any.</summary>
    public class Feature
    {
        public string PlaceName { get; set; }
        public Vector2d Center { get; set; }
        public Vector2dBounds? Bbox { get; set; }
    }
}

namespace Mapbox.Examples
{
    /// <summary>
    /// Geocodes what is entered in the search field it belongs to (on its object, or the one beside it)
    /// and raises OnGeocoderResponse a frame later, as the web answer would come.
    /// </summary>
    public class ForwardGeocodeUserInput : MonoBehaviour
    {
        public event Action<ForwardGeocodeResponse> OnGeocoderResponse;

        public ForwardGeocodeResponse Response { get; private set; }

        private void Awake()
        {
            var inputField = GetComponent<TMP_InputField>();
            if (inputField == null && transform.parent != null)
                inputField = transform.parent.GetComponentInChildren<TMP_InputField>(true);
            if (inputField != null)
                inputField.onEndEdit.AddListener(HandleUserInput);
        }

        private void HandleUserInput(string searchString)
        {
            if (string.IsNullOrWhiteSpace(searchString)) return;
            FrameLoop.Post(() =>
            {
                Response = new ForwardGeocodeResponse();
                OnGeocoderResponse?.Invoke(Response);
            });
        }
    }
}
