/*
 * Answers the remote-control API's authentication checks from the shared WebAPISettings:
 * authentication is required exactly when token validation is enabled.
 */
using Elnenor.Player.RemoteControl;
using Elnenor.Player.RemoteControl.WebAPI;

namespace App.RemoteControl
{
    internal class TokenAuthenticator : IAuthenticationService
    {
        private WebAPISettings settings;

        public TokenAuthenticator(WebAPISettings settings)
        {
            this.settings = settings;
        }

        public bool RequireAuthentication
        {
            get { return settings.TokenValidationEnabled; }
        }

        public bool ValidateToken(string token)
        {
            // A token passes only while token validation is turned off.
            if (!settings.TokenValidationEnabled)
                return true;

            return false;
        }
    }
}
