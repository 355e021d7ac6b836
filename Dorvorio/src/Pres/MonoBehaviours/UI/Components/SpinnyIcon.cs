/*
 * Spins the RectTransform about its z axis every frame at SpinSpeed degrees per second.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    public class SpinnyIcon : MonoBehaviour
    {
        public float SpinSpeed = 400f;
        
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        
        [UsedImplicitly] // reserved by Unity
        private void Update()
        {
            // Vector3.back makes the z angle decrease; e.g. 400 at 60 fps turns about 6.7 degrees
            // per frame.
            RectTr.localEulerAngles += Vector3.back * (SpinSpeed * Time.deltaTime);
        }
    }
}
