// Stand-in for the platform's event broker, not the real platform code.
using System;
using System.Collections.Generic;
using System.Linq;
using Oblafen.Platform.Core.Cdo.Connections;
using Oblafen.Platform.Core.Events;
using Oblafen.Platform.Core.OblafenSystem.MobileObject;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.ApplicationServer
{
    /// <summary>Keeps the active connections and sends each data item change to those on that item, on the caller's thread.</summary>
    internal class SubscriptionBroker : ISubscriptionBroker
    {
        private readonly PlatformServer _server;
        private readonly Dictionary<Connection, EquipmentProperty> _subscriptions = new Dictionary<Connection, EquipmentProperty>();

        public SubscriptionBroker(PlatformServer server)
        {
            _server = server;
        }

        public event EventHandler OnServerShutdown;

        public void Subscribe(Connection connection)
        {
            _server.EnsureRunning();
            EquipmentProperty property = _server.FindProperty(connection.Endpoint.Address.Address, connection.Endpoint.OpId);
            if (property == null || !property.HasChangeEvent)
            {
                throw new ArgumentException("No data item change event for '" + connection.Endpoint.OpId + "' at '" + connection.Endpoint.Address.Address + "'.");
            }
            lock (_subscriptions)
            {
                _subscriptions[connection] = property;
            }
        }

        public void Unsubscribe(Connection connection)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(connection);
            }
        }

        /// <summary>Sends each connection on the property its own message whose "NewValue" is a good ProcessValue.</summary>
        public void Publish(EquipmentProperty property, object value)
        {
            DateTime timestamp = DateTime.UtcNow;
            List<Connection> receivers;
            lock (_subscriptions)
            {
                receivers = _subscriptions.Where(s => s.Value == property).Select(s => s.Key).ToList();
            }
            foreach (Connection connection in receivers)
            {
                MobileMessage message = new MobileMessage();
                message.SetPropertyValue("NewValue", new ProcessValue(value, PlatformQuality.Good, timestamp));
                connection.Deliver(message);
            }
        }

        public void RaiseShutdown()
        {
            EventHandler handler = OnServerShutdown;
            if (handler != null)
            {
                handler(_server, EventArgs.Empty);
            }
            lock (_subscriptions)
            {
                _subscriptions.Clear();
            }
        }
    }
}
