/*
 * Immutable login body whose lowercase property names become the JSON field names when serialized.
 * All four values are fixed by the constructor.
 */
namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// Body of TokenAuth/Authenticate.
    /// </summary>
    public class AuthRequest
    {
        public string userNameOrEmailAddress { get; }
        public string password { get; }
        public string tenancyName { get; }
        public bool rememberClient { get; }

        public AuthRequest(string userNameOrEmailAddress, string password, string tenancyName, bool rememberClient)
        {
            this.userNameOrEmailAddress = userNameOrEmailAddress;
            this.password = password;
            this.tenancyName = tenancyName;
            this.rememberClient = rememberClient;
        }
    }
}
