// Plain stand-in for TextMeshPro (TMPro): the font asset as a blank asset.
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.ScriptableObject
    {
    }
}
