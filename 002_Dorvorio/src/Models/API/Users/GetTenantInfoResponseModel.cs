namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of User/GetTenantInfo.
    /// </summary>
    public class GetTenantInfoResponseModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public TenantInfo result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }

        /// <summary>
        /// A tenant's code and name. The code field keeps the service's spelling.
        /// </summary>
        public class TenantInfo
        {
            public string teanacyCodeName { get; set; }
            public string tenancyName { get; set; }
        }
    }
}
