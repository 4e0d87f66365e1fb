using Microsoft.AspNet.SignalR;
using Elnenor.Player.Services;
using Microsoft.AspNet.SignalR.Hubs;

namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    /// <summary>
    /// This attribute decides whether or not an authenticated user can access
    /// the Hub.
    /// At the moment, any device can do it, so it always returns true.
    /// </summary>
    public class HubAuthorizeAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// Neither the hub descriptor nor the request is read, so every connection and every method
        /// call gets the same answer.
        /// </summary>
        public override bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request)
        {
            return true;
        }

        public override bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod)
        {
            return true;
        }
    }
}
