/*
 * Holds Inspector-assigned references to the main, loading-screen and updater canvas prefabs; it
 * has no behaviour of its own.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    public class CanvasContainer : MonoBehaviour
    {
        public MainCanvas MainCanvasPrefab;
        public LoadingScreenCanvas _loadingScreenCanvasPrefab;
        public UpdaterCanvas UpdaterCanvasPrefab;
    }
}
