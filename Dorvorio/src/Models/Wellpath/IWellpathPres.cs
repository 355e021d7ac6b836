namespace Dorvorio.Models.Wellpath
{
    /// <summary>
    /// A wellpath placed on the map, holding its raw trajectory.
    /// </summary>
    public interface IWellpathPres
    {
    }
}
