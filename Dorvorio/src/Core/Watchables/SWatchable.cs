namespace Dorvorio.Core.Watchables
{
    /// <summary>
    /// Watchable for value types (enums, numbers, structs); changes are found by value equality.
    /// </summary>
    public class SWatchable<T> : Watchable<T> where T : struct
    {
        public SWatchable()
        {
        }

        public SWatchable(T initialValue) : base(initialValue)
        {
        }
    }
}
