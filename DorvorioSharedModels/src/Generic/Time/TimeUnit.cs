namespace Dorvorio.Shared.Models.Generic.Time
{
    /// <summary>
    /// A list of units of time
    /// </summary>
    public enum TimeUnit
    {
        /// <summary>
        /// Members are numbered by position, so Unknown is last, not the default; a default
        /// TimeUnit is Years.
        /// </summary>
        Years,
        Months,
        Weeks,
        Days,
        Hours,
        Minutes,
        Seconds,
        Milliseconds,
        Unknown
    }
}
