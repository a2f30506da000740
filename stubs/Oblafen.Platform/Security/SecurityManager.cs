// Stand-in for the platform's security manager (Oblafen.Platform.Core.Security.SecurityLibrary), not the real platform code.
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Oblafen.Platform.Core.Security.SecurityLibrary
{
    /// <summary>Security is off unless the app setting "SecurityEnabled" (or <see cref="Enabled"/>) turns it on.</summary>
    public class SecurityManager
    {
        private static readonly SecurityManager _manager = new SecurityManager();
        private static bool? _enabled;

        public static bool Enabled
        {
            get { return _enabled ?? "true".Equals(ConfigurationManager.AppSettings["SecurityEnabled"], System.StringComparison.OrdinalIgnoreCase); }
            set { _enabled = value; }
        }

        public static bool IsSecurityEnabled() { return Enabled; }

        public static SecurityManager GetSecurityManager() { return _manager; }

        /// <summary>True once a user's credentials are kept for automatic login.</summary>
        public static bool IsAutoLoginEnabled() { return _manager.AutoLoginUser != null; }

        public string AutoLoginUser { get; private set; }

        public string AutoLoginPassword { get; private set; }

        public string AutoLoginDomain { get; private set; }

        public void SetAutoLogin(string userName, string password, string domain)
        {
            AutoLoginUser = userName;
            AutoLoginPassword = password;
            AutoLoginDomain = domain;
        }

        /// <summary>A host of the service with an endpoint for the contract; the stand-in's secure endpoints are plain net.tcp ones.</summary>
        public ServiceHost SetupSecureServiceHost(Type serviceType, ContractDescription contract, Uri[] baseUris, string endpointUrl)
        {
            var host = new ServiceHost(serviceType, baseUris);
            host.Description.Endpoints.Add(GetServiceEndpoint(ref contract, endpointUrl));
            return host;
        }

        public ServiceEndpoint GetServiceEndpoint(ref ContractDescription contract, string endpointUrl)
        {
            return new ServiceEndpoint(contract, GetLocalServiceBinding(), new EndpointAddress(endpointUrl));
        }

        // One instance for all endpoints: Mono lets endpoints of a host share a port only when they share the binding.
        readonly Binding _localBinding = new NetTcpBinding(SecurityMode.None);

        /// <summary>The binding of endpoints reached from this machine.</summary>
        public Binding GetLocalServiceBinding()
        {
            return _localBinding;
        }

        /// <summary>The address on this machine of an endpoint: its path under localhost, followed by "/local".</summary>
        public EndpointAddress GetLocalEndpointAddress(string endpointUrl)
        {
            var local = new UriBuilder(endpointUrl) { Host = "localhost" };
            local.Path = local.Path.TrimEnd('/') + "/local";
            return new EndpointAddress(local.Uri);
        }
    }
}
