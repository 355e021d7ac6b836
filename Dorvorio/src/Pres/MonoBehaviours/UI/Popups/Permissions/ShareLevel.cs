/*
 * Three sharing levels, ordered View, Edit, Admin, valued zero to two.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions
{
    public enum ShareLevel
    {
        View, 
        Edit, 
        Admin
    }
}
