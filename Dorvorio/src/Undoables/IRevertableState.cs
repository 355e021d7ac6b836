namespace Dorvorio.Undoables
{
    /// <summary>
    /// A saved state that UndoManager can put back. SetState restores it and returns the state it
    /// replaced, which goes on the opposite stack, so undo and redo use the same call.
    /// </summary>
    public interface IRevertableState
    {
        IRevertableState SetState();
    }
}
