namespace Dorvorio.IO.Serialization
{
    /// <summary>
    /// A stored value read with Value() and replaced with ChangeTo.
    /// </summary>
    public interface IReferenceTo<T>
    {
        T Value();
        void ChangeTo(T value);
    }
}
