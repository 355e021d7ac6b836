/*
 * Shares its name with Input.Tools.ToolType, so code that imports both must qualify it.
 */
namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    public enum ToolType
    {
        Polygon,
        LinearRuler,
        RadiusRuler
    }
}
