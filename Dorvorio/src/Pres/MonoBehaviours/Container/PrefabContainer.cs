/*
 * Groups the other container components behind one component, so code holding it can reach models,
 * fonts, well symbols, images, UI elements and visualizer prefabs through a single
 * Inspector-assigned reference.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    public class PrefabContainer : MonoBehaviour
    {
        [Header("Models")]
        public ModelContainer ModelContainer;
        [Header("Fonts")]
        public FontContainer FontContainer;
        [Header("Symbols")]
        public WellSymbolsContainer WellSymbolsContainer;
        [Header("Images")]
        public ImageContainer ImageContainer;
        [Header("UI Elements:")]
        public UiContainer UiContainer;
        [Header("Visualizer prefabs:")]
        public VisualizerPrefabContainer VisualizerContainer;
    }
}
