namespace Dorvorio.Models.Permissions
{
    /// <summary>
    /// Who a permission is granted to. The values are the service's numeric type codes.
    /// </summary>
    public enum ContentPermissionType
    {
        Public,
        Tenant,
        User
    }
}
