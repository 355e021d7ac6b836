/*
 * Three share levels, View, Edit and Admin, with underlying values 0, 1 and 2.
 */
namespace Dorvorio.Core.PermissionHandling
{
    public enum ShareLevel
    {
        View,
        Edit,
        Admin
    }
}
