using Dorvorio.Shared.Models.Generic.Assets;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a licensee search: the licensee records of one asset.
    /// </summary>
    public class GetLicenseesForContentModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public AssetLicenseesDto[] result { get; set; }
    }
}
