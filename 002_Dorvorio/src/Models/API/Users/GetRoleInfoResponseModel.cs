namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of Tenant/GetRoleInfo and Tenant/GetOrganizationalUnitInfo: the name.
    /// </summary>
    public class GetRoleInfoResponseModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public string result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
