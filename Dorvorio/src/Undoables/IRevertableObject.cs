namespace Dorvorio.Undoables
{
    /// <summary>
    /// An object whose changes can be undone: GetState snapshots it as it is now.
    /// </summary>
    public interface IRevertableObject
    {
        IRevertableState GetState();
    }
}
