/*
 * An endpoint behavior that acts only on the client side. Each time it is applied to a client
 * runtime, it adds a CookieMessageInspector seeded with the given cookie; its other hooks do
 * nothing.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CalvaVel.Helpers
{
    public class CookieBehavior : IEndpointBehavior
    {
        /// <summary>
        /// Initial value handed to each inspector; this behavior never changes it.
        /// </summary>
        string cookie;
        public CookieBehavior(string cookie)
        {
            this.cookie = cookie;
        }
        public void AddBindingParameters(ServiceEndpoint serviceEndpoint, BindingParameterCollection bindingParameters)
        {
            
        }

        public void ApplyClientBehavior(ServiceEndpoint serviceEndpoint, ClientRuntime behavior)
        {
            behavior.MessageInspectors.Add(new CookieMessageInspector(cookie));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint serviceEndpoint, EndpointDispatcher endpointDispatcher)
        {
            
        }

        public void Validate(ServiceEndpoint serviceEndpoint)
        {
            
        }
    }
}
