// Stand-in for the application server's binding policy (Oblafen.Platform.Core.Server.ServerTypes), not the real platform code.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Oblafen.Platform.Core.Server.ServerTypes
{
    /// <summary>What a binding is wanted for: an endpoint address and its contract.</summary>
    public class ServerBindingInfo
    {
        public ServerBindingInfo(string endpointUrl, ContractDescription contract)
        {
            EndpointUrl = endpointUrl;
            Contract = contract;
        }

        public string EndpointUrl { get; private set; }

        public ContractDescription Contract { get; private set; }
    }

    /// <summary>Gives the binding servers and clients share: plain net.tcp without transport security.</summary>
    public static class BindingFactory
    {
        // One instance for all endpoints: Mono lets endpoints of a host share a port only when they share the binding.
        static readonly Binding _netTcp = new NetTcpBinding(SecurityMode.None);

        /// <summary>The net.tcp binding for a net.tcp address, else null.</summary>
        public static Binding CreateBinding(ServerBindingInfo info)
        {
            Uri uri;
            if (info == null || !Uri.TryCreate(info.EndpointUrl, UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeNetTcp)
                return null;
            return _netTcp;
        }
    }
}
