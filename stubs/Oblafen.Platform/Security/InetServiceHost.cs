// Stand-in for the platform's internet-facing service host (Oblafen.Platform.Core.OblafenSystem.SecurityLibrary.Server), not the real platform code.
using System;
using System.ServiceModel;

namespace Oblafen.Platform.Core.OblafenSystem.SecurityLibrary.Server
{
    /// <summary>The host of a service's endpoints that face the internet.</summary>
    public class InetServiceHost : ServiceHost
    {
        public InetServiceHost(object singletonInstance, params Uri[] baseAddresses) : base(singletonInstance, baseAddresses) { }

        public InetServiceHost(Type serviceType, params Uri[] baseAddresses) : base(serviceType, baseAddresses) { }
    }
}
