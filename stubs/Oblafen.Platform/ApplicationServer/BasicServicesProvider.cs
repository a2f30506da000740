// Stand-in for the platform's service locator (Oblafen.Platform.Core.ClientTools.ServiceDirectory), not the real platform code.
using System;
using Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces;

namespace Oblafen.Platform.Core.ClientTools.ServiceDirectory
{
    /// <summary>Finds services by interface type in a service directory.</summary>
    public class BasicServicesProvider : IServiceProvider
    {
        private readonly IServiceDirectory _serviceDirectory;

        public BasicServicesProvider(IServiceDirectory serviceDirectory)
        {
            _serviceDirectory = serviceDirectory;
        }

        public object GetService(Type serviceType)
        {
            return _serviceDirectory.GetProvider(serviceType.FullName);
        }
    }
}
