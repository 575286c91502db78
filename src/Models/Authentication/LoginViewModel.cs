/*
 * Holds the login form's username and password, an error message and the return URL.
 */
namespace GALREVAN.PortalModules.Login.Models.Authentication
{
    public class LoginViewModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string ErrorMessage { get; set; }

        public string ReturnUrl { get; set; }
    }
}
