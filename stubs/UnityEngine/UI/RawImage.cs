// Plain stand-in for Unity UI's RawImage: the texture as a value.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
