namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of User/GetTenantInfo.
    /// </summary>
    public class GetTenantInfoResponseModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public TenantInfo result { get; set; }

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
