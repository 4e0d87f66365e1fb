using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Elnenor.Player.RemoteControl.WebAPI.Security
{
    /// <summary>
    /// What a token says about its client.
    /// </summary>
    public class SecurityTicket
    {
        public string ClientName { get; set; }
    }

    /// <summary>
    /// Remote control tokens: "ticket.signature", the ticket the base64 of its JSON
    /// ({"ClientName": ...}), the signature the base64 of the ticket text's HMAC-SHA256 under the
    /// client's secret. A "Bearer " scheme before the token is skipped.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The client of a token that verifies against the secret getSecret gives for its ticket;
        /// null for any other token.
        /// </summary>
        public static Models.SecurityClient VerifyToken(string token, Func<SecurityTicket, string> getSecret)
        {
            if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                token = token.Substring(7).Trim();
            string[] parts = token.Split('.');
            if (parts.Length != 2)
                return null;
            try
            {
                var ticket = JsonConvert.DeserializeObject<SecurityTicket>(Encoding.UTF8.GetString(Convert.FromBase64String(parts[0])));
                string secret = ticket == null || ticket.ClientName == null ? null : getSecret(ticket);
                if (secret == null)
                    return null;
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                {
                    string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(parts[0])));
                    return signature == parts[1] ? new Models.SecurityClient { Name = ticket.ClientName } : null;
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}

namespace Elnenor.Player.RemoteControl.WebAPI.Models
{
    /// <summary>
    /// A remote control client whose token verified.
    /// </summary>
    public class SecurityClient
    {
        public string Name { get; set; }
    }

    public static class HttpUtils
    {
        /// <summary>
        /// Undoes the escaping of a query string ('+' for a space, %XX for the rest).
        /// </summary>
        public static string UnEscapeDataString(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}

namespace Elnenor.Player.EngineServices.Interface
{
    using Clips;
    using Elnenor.Player.Services;

    /// <summary>
    /// The Player's configuration values, read from its settings store: a value is kept as JSON
    /// under its key.
    /// </summary>
    public class PlayerCoreServices
    {
        public T GetConfigValue<T>(string key, T defaultValue)
        {
            string value = ServiceLocator.GetService<ISettingsStore>().Settings.GetString(key);
            return value == null ? defaultValue : JsonConvert.DeserializeObject<T>(value);
        }
    }
}
