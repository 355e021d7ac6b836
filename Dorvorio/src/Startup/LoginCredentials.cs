/*
 * Inspector-editable asset holding an email and password, exposed read-only and created from the
 * Dorvorio/Startup/LoginCredentials asset menu.
 */
using UnityEngine;

namespace Dorvorio.Startup
{
    [CreateAssetMenu(menuName = "Dorvorio/Startup/LoginCredentials")]
    public class LoginCredentials : ScriptableObject
    {
        [SerializeField] private string _email;
        [SerializeField] private string _password;

        public string Email => _email;
        public string Password => _password;
    }
}
