// Stand-in for the platform's event broker (Oblafen.Platform.Core.Events), not the real platform code.
using System;

namespace Oblafen.Platform.Core.Events
{
    public interface ISubscriptionBroker
    {
        /// <summary>Raised when the application server shuts down.</summary>
        event EventHandler OnServerShutdown;
    }
}
