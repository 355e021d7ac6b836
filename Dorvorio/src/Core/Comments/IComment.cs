namespace Dorvorio.Core.Comments
{
    /// <summary>
    /// A text comment on one map object, with who wrote it and when.
    /// </summary>
    public interface IComment
    {
    }
}
