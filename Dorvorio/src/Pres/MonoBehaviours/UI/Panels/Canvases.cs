/*
 * Creates the main canvas by instantiating the MainCanvasPrefab held by the first CanvasContainer
 * found in the scene, and exposes the copy through MainCanvas.
 */
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels
{
    public class Canvases
    {
        public MainCanvas MainCanvas { get; private set; }

        public void Init(UiContainer container)
        {
            MainCanvas = UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<CanvasContainer>().MainCanvasPrefab);
        }
    }
}
