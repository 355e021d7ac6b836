// Plain stand-in for Unity UI's Canvas and CanvasGroup (namespace UnityEngine, as in Unity): values only.
namespace UnityEngine
{
    [System.Flags]
    public enum AdditionalCanvasShaderChannels
    {
        /// <summary>
        /// Only these three flags exist here; Unity's enum also defines None, Normal and Tangent.
        /// </summary>
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
