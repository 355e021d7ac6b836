/*
 * Stores a pin's geographic position, set through Init, on an object that must carry a
 * BoxCollider; its mouse-down handler has an empty body.
 */
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation {

    [RequireComponent(typeof(BoxCollider))]

    public class ZoomToPin : MonoBehaviour {
        public Vector2d LatLon;

        public void Init(Vector2d pinPos) {
            LatLon = pinPos;
        }

        public void OnMouseDown() {
            
        }
    }
}
