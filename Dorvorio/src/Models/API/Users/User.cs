/*
 * Plain mutable record of one user's identity and contact fields; every property has a public
 * setter, and none is checked or given a default.
 */
namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// One user as User/GetUsers lists it.
    /// </summary>
    public class User
    {
        public int id { get; set; }
        public string name { get; set; }
        public string surname { get; set; }
        public string userName { get; set; }
        public string emailAddress { get; set; }
        public string phoneNumber { get; set; }
        public string profilePictureId { get; set; }
    }
}
