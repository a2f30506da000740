// Stand-in for the platform's log context behavior (Oblafen.Platform.Core.Diagnostics.Log), not the real platform code.
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace Oblafen.Platform.Core.Diagnostics.Log
{
    /// <summary>
    /// Sets the log context to a site's base URL while the service serves a call; as the behavior of every site host,
    /// it also gives the host's operations their known types (see <see cref="OperationKnownTypes"/>).
    /// </summary>
    public class ApplyLogContextBehavior : IServiceBehavior
    {
        readonly string _context;

        public ApplyLogContextBehavior(string context)
        {
            _context = context;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (var channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                var dispatcher = channelDispatcher as ChannelDispatcher;
                if (dispatcher == null)
                    continue;
                foreach (var endpoint in dispatcher.Endpoints)
                {
                    foreach (var operation in endpoint.DispatchRuntime.Operations)
                        operation.CallContextInitializers.Add(new ContextInitializer(_context));
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (var endpoint in serviceDescription.Endpoints)
                OperationKnownTypes.Apply(endpoint.Contract);
        }

        class ContextInitializer : ICallContextInitializer
        {
            readonly string _context;

            internal ContextInitializer(string context)
            {
                _context = context;
            }

            public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
            {
                var previous = LogManager.Context;
                LogManager.Context = _context;
                return previous;
            }

            public void AfterInvoke(object correlationState)
            {
                LogManager.Context = (string)correlationState;
            }
        }
    }
}
