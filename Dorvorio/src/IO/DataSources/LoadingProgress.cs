namespace Dorvorio.IO.DataSources
{
    /// <summary>
    /// How many of a known number of items are done. The default value has no valid counts.
    /// </summary>
    public readonly struct LoadingProgress
    {
        public int TotalCount { get; }
        public int CurrentCount { get; }

        public bool HasValidValues => TotalCount > 0;
        /// <summary>
        /// Share done, from 0 to 1; 0 without valid counts.
        /// </summary>
        public float Percent => HasValidValues ? (float) CurrentCount / TotalCount : 0f;

        public LoadingProgress(int totalCount, int currentCount)
        {
            TotalCount = totalCount;
            CurrentCount = currentCount;
        }
    }
}
