/*
 * Guards a remote-control Web API so that each OWIN request must carry an authorization token. The
 * token comes from the Authorization header or, failing that, from a JSON payload in the query
 * string of a request that has an Origin header. Security.Utils.VerifyToken checks it against
 * per-client secrets read from the RemoteControlClients configuration entry. A verified client
 * passes on to the next middleware, and anything else gets 403 Forbidden.
 */
using Elnenor.Player.RemoteControl.WebAPI.Models;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using PlayerCoreServices = Elnenor.Player.EngineServices.Interface.PlayerCoreServices;
using Security = Elnenor.Player.RemoteControl.WebAPI.Security;

namespace Elnenor.Player.RemoteControl.WebAPI.Middlewares
{
    public class OWINAuthenticationMiddleware : OwinMiddleware
    {
        public OWINAuthenticationMiddleware(OwinMiddleware next) : base(next)
        {
        }

        public override async Task Invoke(IOwinContext context)
        {
            var request = context.Request;

            bool isValidClient = false;

            // The header is read first. GetAuthorizationFromHeader can itself fall back to a
            // lowercase authorization key in the query payload, and only an empty result tries the
            // capitalized key in GetAuthorizationFromUrl.
            string authorizationToken = GetAuthorizationFromHeader(request);
            if (string.IsNullOrEmpty(authorizationToken))
                authorizationToken = GetAuthorizationFromUrl(request);

            if (!string.IsNullOrEmpty(authorizationToken))
            {
                PlayerCoreServices player_core_services = new PlayerCoreServices();

                Dictionary<string, string> clients = player_core_services.GetConfigValue("RemoteControlClients", new Dictionary<string, string>());
                // The callback looks up the secret by the ticket's client name and returns null
                // when the name is not in the configured clients.
                SecurityClient client = Security.Utils.VerifyToken(authorizationToken, (ticket) =>
                {
                    string secret;

                    if (clients.TryGetValue(ticket.ClientName, out secret))
                        return secret;

                    return null;
                });

                // A null result means verification failed; any non-null client is accepted, with
                // no further check of its fields.
                if (client != null)
                {
                    isValidClient = true;
                }
            }

            // A rejected request stops here with status 403, and later middleware never runs.
            if (isValidClient)
                await Next.Invoke(context);
            else
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
        }

        /// <summary>
        /// Unescapes the query string and parses it as a JSON tuple of a DateTime and a string
        /// dictionary. It returns the non-empty value under the Authorization key, or an empty
        /// string. It runs only when an Origin header exists and the query is not empty. Text that
        /// is not valid JSON throws from JsonConvert.
        /// </summary>
        private string GetAuthorizationFromUrl(IOwinRequest request)
        {
            string authorization = "";
            if (request.Headers.ContainsKey("origin") && request.Query.ToString() != string.Empty)
            {
                Tuple<DateTime, Dictionary<string, string>> value = JsonConvert.DeserializeObject<Tuple<DateTime, Dictionary<string, string>>>(HttpUtils.UnEscapeDataString(request.Query.ToString()));
                // The deserialized dictionary compares keys case-sensitively, so this reads a
                // different key from the header method's query fallback.
                if (value.Item2.ContainsKey("Authorization") && !string.IsNullOrEmpty(value.Item2["Authorization"]))
                {
                    authorization = value.Item2["Authorization"];
                }
            }
            return authorization;
        }

        /// <summary>
        /// Returns the authorization header when it is present and non-empty. Otherwise it parses
        /// the same query payload as GetAuthorizationFromUrl but reads the lowercase authorization
        /// key. It returns an empty string when neither yields a value.
        /// </summary>
        private string GetAuthorizationFromHeader(IOwinRequest request)
        {
            string authorization = "";
            if (request.Headers.ContainsKey("authorization") && !string.IsNullOrEmpty(request.Headers.Get("authorization")))
                authorization = request.Headers.Get("authorization");
            else if (request.Headers.ContainsKey("origin") && request.Query.ToString() != string.Empty)
            {
                Tuple<DateTime, Dictionary<string, string>> value = JsonConvert.DeserializeObject<Tuple<DateTime, Dictionary<string, string>>>(HttpUtils.UnEscapeDataString(request.Query.ToString()));
                if (value.Item2.ContainsKey("authorization") && !string.IsNullOrEmpty(value.Item2["authorization"]))
                {
                    authorization = value.Item2["authorization"];
                }
            }
            return authorization;
        }
    }
}
