namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// Settings that belong to this machine rather than to the user's account.
    /// </summary>
    public interface ILocalUserSettings
    {
        /// <summary>
        /// The folder a file was last picked from; null until one has been.
        /// </summary>
        string LastUsedFolder { get; set; }
    }
}
