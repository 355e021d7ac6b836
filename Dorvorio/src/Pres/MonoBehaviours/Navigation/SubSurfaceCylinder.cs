/*
 * Each frame, keeps this object under the UTM camera handler by copying that handler's local x and
 * z while holding local y at 0. The handler is fetched once in Start, so CameraManager must have
 * its UtmCamera by then.
 */
using Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation
{
    public class SubSurfaceCylinder : MonoBehaviour
    {
        private UtmNavigationHandler _navHandler;

        [UsedImplicitly]
        private void Start()
        {
            _navHandler = CameraManager.Instance.UtmCamera;
        }

        [UsedImplicitly]
        private void Update()
        {
            transform.localPosition = new Vector3(_navHandler.transform.localPosition.x, 0, _navHandler.transform.localPosition.z);
        }
    }
}
