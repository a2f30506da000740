// Stand-in for the platform's proxy loader (Oblafen.Platform.Core.Loader), not the real platform code.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace Oblafen.Platform.Core.Loader
{
    /// <summary>Makes WCF clients of services.</summary>
    public static class ProxyLoader
    {
        /// <summary>A client of the contract at the address, over the binding servers use; null when there is none for the address.</summary>
        public static object GetInterface(string serviceAddress, Type contract)
        {
            var binding = BindingFactory.CreateBinding(new ServerBindingInfo(serviceAddress, ContractDescription.GetContract(contract)));
            if (binding == null)
                return null;
            var factoryType = typeof(ChannelFactory<>).MakeGenericType(contract);
            var factory = (ChannelFactory)Activator.CreateInstance(factoryType, binding, new EndpointAddress(serviceAddress));
            OperationKnownTypes.Apply(factory.Endpoint.Contract);
            return factoryType.GetMethod("CreateChannel", Type.EmptyTypes).Invoke(factory, null);
        }
    }
}
