namespace Dorvorio.IO.Serialization
{
    /// <summary>
    /// Storable (JSON) form of a T; ToNiceObject rebuilds the T it was made from.
    /// </summary>
    public interface ISerializable<T>
    {
        T ToNiceObject();
    }
}
