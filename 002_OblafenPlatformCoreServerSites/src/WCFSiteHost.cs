/*
 * Builds or extends the WCF ServiceHost that a site shares across its contracts. SetupHost takes
 * the secure path through SecurityManager when security is enabled, and otherwise the plain path,
 * which binds with BindingFactory. It then makes sure the log-context behavior is on the host
 * once. The first call creates site.Host, and later calls add endpoints to it. On failure the host
 * is closed, site.Host is cleared, a fatal is logged, and null comes back from the plain path.
 * With internet access enabled, an extra HTTP endpoint with metadata goes onto a host obtained
 * from site.CreateInternetHost.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Net.NetworkInformation;
using Oblafen.Platform.Core.Diagnostics.Log;
using Oblafen.Platform.Core.Server.ServerTypes;
using Oblafen.Platform.Core.Server.ServerStrings;
using Oblafen.Platform.Core.Security.SecurityLibrary;

namespace Oblafen.Platform.Core.Server.Sites
{
    internal class WCFSiteHost
    {
        internal static readonly string TcpProtocol = "net.tcp";

        /// <summary>
        /// protocol and attempt reach only the plain path, and bInternetEnabled only the secure
        /// path.
        /// </summary>
        internal static ServiceHost SetupHost(WCFServiceProviderSite site, Type serviceClassType, ContractDescription serviceContractDescription, Uri[] baseUris, string serviceEndpointUrl, string protocol, int attempt, bool bInternetEnabled)
        { 
            ServiceHost host;
            if (SecurityManager.IsSecurityEnabled())
            {
                host = SetupSecureServiceHost(site, serviceClassType, serviceContractDescription, baseUris, serviceEndpointUrl, bInternetEnabled);                
            }
            else
            {
                host = SetupServiceHost(site, serviceClassType, serviceContractDescription, baseUris, serviceEndpointUrl, protocol, attempt);
            }

            // The Find check keeps repeated calls for further contracts on the same shared host
            // from adding the behavior twice.
            if (host != null && host.Description.Behaviors.Find<ApplyLogContextBehavior>() == null)
            {
                host.Description.Behaviors.Add(new ApplyLogContextBehavior(site.BaseUrl));
            }

            return host;
        }

        #region Secure Setup
        static ServiceHost SetupSecureServiceHost(WCFServiceProviderSite site, Type serviceClassType, ContractDescription serviceContractDescription, Uri[] baseUris, string serviceEndpointUrl, bool bInternetEnabled)
        {
            ServiceHost host;
            if (site.Host == null)
            {
                // For the first contract, the security manager builds the host with its endpoint,
                // which is stored on the site and returned right away.
                host = SecurityManager.GetSecurityManager().SetupSecureServiceHost(serviceClassType, serviceContractDescription, baseUris, serviceEndpointUrl);
                site.Host = host;

                if (bInternetEnabled)
                {
                    // The contract description comes from the endpoint the security manager
                    // returns, since that call can replace the description passed by ref.
                    ServiceEndpoint endpoint = SecurityManager.GetSecurityManager().GetServiceEndpoint(ref serviceContractDescription, serviceEndpointUrl);
                    ContractDescription cd = endpoint.Contract;
                    AddInternetEndpoint(site, serviceClassType,cd, serviceEndpointUrl);
                }

                return site.Host;
            }

            try
            {
                // For each later contract, its secure endpoint is added to the existing host, plus
                // a local endpoint that uses the security manager's local binding and address.
                var endpoint = SecurityManager.GetSecurityManager().GetServiceEndpoint(ref serviceContractDescription, serviceEndpointUrl);
                site.Host.Description.Endpoints.Add(endpoint);

                var binding = SecurityManager.GetSecurityManager().GetLocalServiceBinding();

                var service_contract_desc = endpoint.Contract;
                var local_uri_address = SecurityManager.GetSecurityManager().GetLocalEndpointAddress(serviceEndpointUrl);

                var local_endpoint = new ServiceEndpoint(service_contract_desc, binding, local_uri_address);
                if (!site.Host.Description.Endpoints.Contains(local_endpoint))
                {
                    site.Host.Description.Endpoints.Add(local_endpoint);
                }

                if (bInternetEnabled)
                {
                    AddInternetEndpoint(site, serviceClassType, service_contract_desc, serviceEndpointUrl);
                }
                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteServiceEndpoint_1", serviceEndpointUrl);
            }
            catch (Exception e)
            {
                // A failure closes and clears the whole shared host, so endpoints added for
                // earlier contracts are lost too. The method then returns the now-null site.Host.
                Logger.logFatal(site, Strings.GetString, "WCFServiceProviderSiteCannotAddEndpoint_2",
                    serviceContractDescription.ContractType.Name, e.Message);
                site.Host.Close();
                site.Host = null;
                return site.Host;
            }

            return site.Host;
        }

        static void AddInternetEndpoint(WCFServiceProviderSite site, Type serviceClassType, ContractDescription cd, string serviceEndpointUrl)
        {
            // The HTTP endpoint goes on a separate host built for its own address. Metadata is
            // then enabled over plain HTTP GET only (HTTPS GET is off), and a mex endpoint is
            // added at the address getMexAddress derives.
            var endpoint = BindingHelper.GetHttpServiceEndpoint(ref cd, serviceEndpointUrl);
            ServiceHost host = site.CreateInternetHost(serviceClassType, new Uri[] { endpoint.Address.Uri });
            if (!host.Description.Endpoints.Contains(endpoint))
            {
                host.Description.Endpoints.Add(endpoint);
                string mexAddress = WCFServiceProviderSite.getMexAddress(endpoint.Address.Uri.OriginalString);

               // turn on mex
                var mb = WCFServiceProviderSite.getMetaDataBehavior(host);
                mb.HttpGetEnabled = true;
                mb.HttpsGetEnabled = false;
                var mxb = MetadataExchangeBindings.CreateMexHttpBinding();
                host.AddServiceEndpoint(typeof(IMetadataExchange), mxb, mexAddress);
            }
        }

        #endregion

        /// <summary>
        /// Adds one contract endpoint to the site's shared host; returns null, and closes and
        /// clears the host, if no binding is found or adding fails.
        /// </summary>
        internal static ServiceHost SetupServiceHost(WCFServiceProviderSite site, Type serviceClassType, ContractDescription serviceContractDescription, Uri[] baseUris, 
            string serviceEndpointUrl, string protocol, int attempt)
        {
            // The shared host is reused if it exists; it is null only when creating it failed, and
            // that failure has already been recorded.
            var host = getServiceHost(site, serviceClassType, baseUris);
            if (host == null)
            {
                return null;
            }
            var info = new ServerBindingInfo(serviceEndpointUrl, serviceContractDescription);

            // The binding is chosen from the URL and contract; protocol is used only in the error
            // message.
            Binding binding = BindingFactory.CreateBinding(info);
            if (binding == null)
            {
                Logger.logFatal(site, Strings.GetString, "WCFServiceProviderSiteCannotGetBinding_1", protocol);
                host.Close();
                site.Host = null;
                return null;
            }

            try
            {
                host.AddServiceEndpoint(serviceContractDescription.ContractType, binding, serviceEndpointUrl);
                Logger.logInfo(Strings.GetString, "WCFServiceProviderSiteServiceEndpoint_1", serviceEndpointUrl);
            }
            catch (Exception e)
            {
                Logger.logFatal(site, Strings.GetString, "WCFServiceProviderSiteCannotAddEndpoint_2", 
                    serviceContractDescription.ContractType.Name, e.Message);
                host.Close();
                site.Host = null;
                return null;
            }
            return host;
        }

        /// <summary>
        /// Obsolete: use info stored in site to create host.
        /// Create a ServiceHost based on the three base parameters.
        /// </summary>
        internal static ServiceHost getServiceHost(WCFServiceProviderSite site, Type serviceClassType, Uri[] uris)
        {
            try
            {
                // Later calls return the existing host unchanged and ignore the uris passed in.
                if (site.Host != null)
                {
                    return site.Host;
                }
                var host = new ServiceHost(serviceClassType, uris);
                site.Host = host;
                var behavior = new ServiceThrottlingBehavior();
                // Throttling allows 200 concurrent calls, instances and sessions on the host.
                behavior.MaxConcurrentCalls = 200;
                behavior.MaxConcurrentInstances = 200;
                behavior.MaxConcurrentSessions = 200;
                host.Description.Behaviors.Add(behavior);
                return host;
            }
            catch (Exception e)
            {
                var error = "fatal exception with host exception ";
                if (e.Message != null)
                {
                    error += " e.Message: ";
                    error += e.Message;
                }
                if (e.InnerException != null)
                {
                    error = error + " InnerException.Message: " + e.InnerException.Message;
                }
                // FatalResponse is set directly with the combined message. The logFatal calls
                // below then leave it in place, because they fill FatalResponse only when it is
                // null.
                site.FatalResponse = new AppResponse(false, error);
                var inner = e.InnerException;
                if (inner != null)
                {
                    Logger.logFatal(site, Strings.GetString, "WCFProviderOpenGeneratedException_1", inner.Message);
                    if (e.InnerException != null)
                    {
                        Logger.logFatal(site, Strings.GetString, "WCFProviderOpenGeneratedException_1",
                            e.InnerException.StackTrace);
                    }
                }
                else
                {
                    Logger.logFatal(site, Strings.GetString, "WCFProviderOpenGeneratedException_1", e.Message);
                    Logger.logFatal(site, Strings.GetString, "WCFProviderOpenGeneratedException_1", e.StackTrace);
                }
                return null;
            }
        }

        internal static System.ServiceModel.Channels.Binding getPreferredBinding(string protocol, int attempt)
        {
            // Only net.tcp is supported; any other protocol throws.
            if (protocol == TcpProtocol)
            {
                NetTcpBinding b = new NetTcpBinding();

                // Receive never times out, sends time out after one hour, and message, array, read
                // and buffer sizes are capped at 5 * 1024 * 1024 = 5,242,880 bytes, with strings
                // capped at 1,048,576.
                b.ReceiveTimeout = TimeSpan.MaxValue;
                b.SendTimeout = new TimeSpan(1, 0, 0);
                b.MaxReceivedMessageSize = 5 * 1024 * 1024;
                b.MaxBufferPoolSize = 10;
                b.ReaderQuotas.MaxArrayLength = 5 * 1024 * 1024;
                b.ReaderQuotas.MaxDepth = 1000;
                b.ReaderQuotas.MaxStringContentLength = 1024*1024;
                b.ReaderQuotas.MaxBytesPerRead = 5 * 1024 * 1024;
                b.MaxBufferSize = 5 * 1024 * 1024;

                // Port sharing is enabled only on attempt 0; any retry gets a binding without it.
                if (attempt == 0)
                {
                    b.PortSharingEnabled = true;
                }

                return b;
            }
            throw new Exception("unsupported protocol" + protocol);
        }
    }
}
