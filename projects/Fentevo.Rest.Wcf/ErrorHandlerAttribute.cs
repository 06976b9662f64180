using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Fentevo.Rest
{
    /// <summary>
    /// CodeksFaultBehavior as an attribute of a service class: an exception that leaves one of the service's
    /// operations becomes a 500 fault through CodeksErrorHandling and is logged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ErrorHandlerAttribute : Attribute, IServiceBehavior
    {
        private readonly CodeksFaultBehavior behavior = new CodeksFaultBehavior();

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            behavior.AddBindingParameters(serviceDescription, serviceHostBase, endpoints, bindingParameters);
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            behavior.ApplyDispatchBehavior(serviceDescription, serviceHostBase);
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            behavior.Validate(serviceDescription, serviceHostBase);
        }
    }
}
