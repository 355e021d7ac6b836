/*
 * Polygon drawing modes with explicit values: fill, outline, or both.
 */
namespace Dorvorio.Pres.Factories
{
    public enum PolygonRenderType
    {
        Fill = 0,
        Outline = 1,
        FillAndOutline = 2
    }
}
