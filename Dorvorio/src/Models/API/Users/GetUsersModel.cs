namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Body of User/GetUsers: how many users one page holds.
    /// </summary>
    public class GetUsersModel
    {
        public int maxResultCount { get; set; }
    }
}
