namespace Dorvorio.Pres
{
    /// <summary>
    /// How a map object's colours are drawn: one colour, two-colour stripes, a tinted icon or a
    /// surface texture.
    /// </summary>
    public enum MaterialType
    {
        None,
        Solid,
        Stripes,
        Icon,
        Surface
    }
}
