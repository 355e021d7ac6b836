namespace Dorvorio.IO.Serialization
{
    /// <summary>
    /// A reference to a stored value.
    /// </summary>
    public interface IReferenceTo<T>
    {
    }
}
