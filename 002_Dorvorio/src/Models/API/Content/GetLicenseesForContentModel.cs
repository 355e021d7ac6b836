using Dorvorio.Shared.Models.Generic.Assets;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a licensee search: the licensee records of one asset.
    /// </summary>
    public class GetLicenseesForContentModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public AssetLicenseesDto[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
