namespace Dorvorio.Core.Watchables
{
    /// <summary>
    /// Watchable text; strings compare by value, so setting equal text does not notify.
    /// </summary>
    public class StringWatchable : Watchable<string>
    {
        public StringWatchable()
        {
        }
    }
}
