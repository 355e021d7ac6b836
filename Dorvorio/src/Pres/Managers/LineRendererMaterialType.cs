/*
 * Line styles to choose between: a solid or a dotted material.
 */
namespace Dorvorio.Pres.Managers
{
    public enum LineRendererMaterialType
    {
        Solid, 
        Dotted
    }
}
