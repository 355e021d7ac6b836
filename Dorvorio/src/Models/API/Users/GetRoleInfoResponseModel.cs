namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of Tenant/GetRoleInfo and Tenant/GetOrganizationalUnitInfo: the name.
    /// </summary>
    public class GetRoleInfoResponseModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public string result { get; set; }
    }
}
