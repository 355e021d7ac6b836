/*
 * Holds label display settings in serializable form; ToNiceObject pairs the zoom bounds into a
 * FloatRange and turns the stored integers back into enum values.
 */
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Models.DataSourceLayer
{
    public class LabelSettingsJson : ISerializable<ILabelSettings>
    {
        public bool IsEnabled;
        public float ZoomRangeMin;
        public float ZoomRangeMax;
        public int Size;
        public int PivotAlignment;
        public Vector2Json Offset;

        public ILabelSettings ToNiceObject()
        {
            // Casting an int to an enum does not check that it names a defined member, so
            // out-of-range numbers pass through as they are.
            return new LabelSettings(IsEnabled, new FloatRange(ZoomRangeMin, ZoomRangeMax), (Size) Size, (CornerAlignment) PivotAlignment, Offset.ToNiceObject());
        }
    }
}
