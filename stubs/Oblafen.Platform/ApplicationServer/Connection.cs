// Stand-in for the platform's event connection (Oblafen.Platform.Core.Cdo.Connections), not the real platform code.
using System;
using Oblafen.Platform.ApplicationServer;
using Oblafen.Platform.Core.Events;
using Oblafen.Platform.Core.Events.BuiltIn;
using Oblafen.Platform.Core.OblafenSystem.MobileObject;

namespace Oblafen.Platform.Core.Cdo.Connections
{
    /// <summary>Delivers the events of an endpoint to a local method while it is active.</summary>
    public class Connection
    {
        private readonly IServiceProvider _serviceProvider;
        private SubscriptionBroker _broker;

        public Connection(IServiceProvider serviceProvider, DataItemEventConnectionEndpoint endpoint, LocalMethod method)
        {
            _serviceProvider = serviceProvider;
            Endpoint = endpoint;
            Method = method;
        }

        public DataItemEventConnectionEndpoint Endpoint { get; private set; }

        public LocalMethod Method { get; private set; }

        /// <summary>Subscribes at the server's broker; throws when the server cannot be reached or the endpoint is unknown.</summary>
        public void Activate()
        {
            SubscriptionBroker broker = _serviceProvider.GetService(typeof(ISubscriptionBroker)) as SubscriptionBroker;
            if (broker == null)
            {
                throw new InvalidOperationException("No subscription broker is available.");
            }
            broker.Subscribe(this);
            _broker = broker;
        }

        public void Deactivate()
        {
            if (_broker != null)
            {
                _broker.Unsubscribe(this);
                _broker = null;
            }
        }

        internal void Deliver(MobileMessage message)
        {
            Method.Invoke(message);
        }
    }
}
