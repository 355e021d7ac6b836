namespace Dorvorio.Pres.Attributes
{
    /// <summary>
    /// A layer's colouring attributes, independent of the map object type they are for.
    /// </summary>
    public interface IAttributesWrapper
    {
    }
}
