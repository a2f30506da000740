/*
 * Exercises WCFServiceProviderSite across its whole life. The tests read a site configuration from
 * a file, URL, text or XML fragment, check its published names, attributes and endpoints, and load
 * net.tcp hosts on a free port. They then run Initialize, BuildModel, Start, Stop and Uninitialize
 * in order and unload. The configuration names this assembly's sample service and its two
 * contracts. Failing loads must leave the site fatal and free their ports. Two tests switch on
 * security with an internet port; those settings are static, so finally blocks reset them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;
using Oblafen.Platform.Core.Loader;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.OblafenSystem.IConfigUtils;
using Oblafen.Platform.Core.Security.SecurityLibrary;
using Xunit;

namespace Oblafen.Platform.Core.Server.Sites.Tests
{
    public class WCFServiceProviderSiteTests
    {
        /// <summary>
        /// Assembly, class and contract names as the site configuration refers to them; the module
        /// is this test assembly.
        /// </summary>
        const string Module = "Oblafen.Platform.Core.Server.Sites.Tests.dll";
        const string SampleClass = "Oblafen.Platform.Core.Server.Sites.Tests.SampleService";
        const string SampleContract = "Oblafen.Platform.Core.Server.Sites.Tests.ISample";
        const string Control = "Oblafen.Platform.Core.Server.Interfaces.IServiceControl";

        /// <summary>
        /// Builds site XML from optional parts: a null ldapName omits LdapName, control adds the
        /// IServiceControl interface, and sampleOptions is spliced into the sample interface's
        /// element.
        /// </summary>
        static string SiteXml(string module = Module, string serviceClass = SampleClass, string contract = SampleContract,
            string ldapName = "Sample", bool control = true, string sampleOptions = "")
        {
            return "<WCFServiceProviderSiteInfo><RestAddress>Site</RestAddress><ModuleLoadPath>" + module + "</ModuleLoadPath>"
                + "<ServiceInfo><ServiceClassName>" + serviceClass + "</ServiceClassName>"
                + (ldapName == null ? "" : "<LdapName>" + ldapName + "</LdapName>")
                + "<DisplayName>Sample Service</DisplayName><Description>Echoes</Description><Classifications>Tests,Samples</Classifications>"
                + "<InterfaceInfos><WCFServiceInterfaceInfo><ContractName>" + contract + "</ContractName><RestAddress>ISample</RestAddress>"
                + "<DefaultProviderName>Samples</DefaultProviderName>" + sampleOptions + "</WCFServiceInterfaceInfo>"
                + (control ? "<WCFServiceInterfaceInfo><ContractName>" + Control + "</ContractName><RestAddress>IServiceControl</RestAddress></WCFServiceInterfaceInfo>" : "")
                + "</InterfaceInfos></ServiceInfo></WCFServiceProviderSiteInfo>";
        }

        static WCFServiceProviderSite ReadSite(string xml)
        {
            // Reads only the configuration; nothing is loaded yet.
            var site = new WCFServiceProviderSite { BaseUrl = "net.tcp://localhost/AppServer" };
            Assert.True(site.CreateServiceProvider(xml).GetStatus());
            return site;
        }

        static WCFServiceProviderSite LoadedSite(string xml, out int port)
        {
            var site = ReadSite(xml);
            port = SampleService.FreePort();
            var response = (Response)site.Load("net.tcp", "localhost", port, "vm", "AppServer");
            Assert.True(response.GetStatus(), response.GetError());
            return site;
        }

        static ConfigReference[] ProxyInfos(WCFServiceProviderSite site)
        {
            // Each endpoint's data object is the ConfigReference a client uses to reach it, in
            // contract order.
            return site.GetEndpoints().Select(data => (ConfigReference)data.GetObject()).ToArray();
        }

        [Theory]
        [InlineData("file")]
        [InlineData("url")]
        [InlineData("text")]
        [InlineData("fragment")]
        public void ReadsTheConfigurationFromEachSource(string source)
        {
            var site = new WCFServiceProviderSite();
            // Written under the current directory, so the file row can pass just the file name.
            var file = Path.Combine(Directory.GetCurrentDirectory(), "site-" + source + ".xml");
            File.WriteAllText(file, SiteXml());
            IResponse response =
                source == "file" ? site.CreateServiceProvider(Path.GetFileName(file))
                : source == "url" ? site.CreateServiceProvider(new Uri(file).AbsoluteUri)
                : source == "text" ? site.CreateServiceProvider(SiteXml())
                : site.CreateServiceProviderXml(SiteXml(), XmlNodeType.Element, null);
            // Deleted before the checks, so the site must have read the file during the call.
            File.Delete(file);

            Assert.True(response.GetStatus());
            Assert.True(site.InquireAsync());
            // Whatever the source, the parsed site reports ready, validates and takes its name
            // from DisplayName.
            Assert.True(site.Validate().GetStatus());
            Assert.Equal("Sample Service", site.Name());
        }

        [Fact]
        public void ABrokenConfigurationIsReportedAndLoadRefusesIt()
        {
            var site = new WCFServiceProviderSite();
            // Unterminated XML fails the read, after which the site refuses both inquiry and
            // loading.
            Assert.False(site.CreateServiceProvider("<WCFServiceProviderSiteInfo><Broken").GetStatus());
            Assert.False(site.InquireAsync());
            Assert.False(site.Load("net.tcp", "localhost", SampleService.FreePort(), "vm", "AppServer").GetStatus());

            // Well-formed XML with another root is refused too.
            Assert.False(site.CreateServiceProviderXml("<Other/>", XmlNodeType.Element, null).GetStatus());
            Assert.False(site.InquireAsync());
        }

        [Fact]
        public void PublishesAttributesNamesClassificationsAndEndpoints()
        {
            var site = ReadSite(SiteXml());

            var attributes = site.GetAttributes().ToDictionary(a => a.Name, a => a.Value);
            // CN comes from LdapName and gefPK is the site's Guid, while displayName carries the
            // module path rather than the DisplayName.
            Assert.Equal("Sample", attributes["CN"]);
            Assert.Equal(Module, attributes["displayName"]);
            Assert.Equal(site.GetGuid().ToString(), attributes["gefPK"]);
            Assert.Equal("Sample", site.LdapName());
            Assert.Equal("Echoes", site.Description());
            Assert.Equal(new[] { "Tests", "Samples" }, site.Classifications());

            var endpoints = site.ServiceEndpoints().Cast<WCFServiceEndpoint>().ToArray();
            // One endpoint per interface, in configuration order.
            Assert.Equal(new[] { SampleContract, Control }, endpoints.Select(e => e.Contract()));
            var endpointAttributes = endpoints[0].GetAttributes().ToDictionary(a => a.Name, a => a.Value);
            Assert.Equal(SampleContract, endpointAttributes["CN"]);
            Assert.Equal("ISample", endpointAttributes["RestAddress"]);

            var config = (WCFServiceProviderSiteInfo)new XmlSerializer(typeof(WCFServiceProviderSiteInfo))
                .Deserialize(new StringReader(site.GetConfigObject()));
            // The stored configuration round-trips through XmlSerializer. Only the sample
            // interface had a DefaultProviderName, so the control interface has no DefaultProvider
            // attribute.
            Assert.Equal("Sample", config.ServiceInfo.GetAttributes().First(a => a.Name == "CN").Value);
            Assert.Equal(new[] { "Samples", null },
                config.ServiceInfo.InterfaceInfos.Select(i => i.GetAttributes().FirstOrDefault(a => a.Name == "DefaultProvider")?.Value));
        }

        [Theory]
        [InlineData("false", "AppServer/Site/ISample")]
        [InlineData("true", "vm/ISample")]
        public void LoadOpensTheNetTcpHostAndRegistersTheProxyInfo(string useFixedAddress, string samplePath)
        {
            var site = LoadedSite(SiteXml(sampleOptions: "<UseFixedAddress>" + useFixedAddress + "</UseFixedAddress>"), out var port);

            var proxyInfos = ProxyInfos(site);
            // By default the address is the last Load name, the site and the rest address; with
            // UseFixedAddress the fourth Load argument replaces the first two parts. The control
            // contract keeps the default path in both rows.
            Assert.Equal(new[] { "net.tcp://localhost:" + port + "/" + samplePath, "net.tcp://localhost:" + port + "/AppServer/Site/IServiceControl" },
                proxyInfos.Select(p => p.ServiceAddress));
            // After loading, the published LDAP names are the contract names.
            Assert.Equal(new[] { SampleContract, Control }, site.GetLdapNames());
            var sample = (ISample)ProxyLoader.GetInterface(proxyInfos[0].ServiceAddress, typeof(ISample));
            // A real call proves the net.tcp host is open.
            Assert.Equal("hi", sample.Echo("hi"));
            site.Unload();
        }

        [Theory]
        [InlineData("Missing.dll", SampleClass, SampleContract, "Sample", "cannot load assembly Missing.dll")]
        [InlineData(Module, "Tests.NoSuchService", SampleContract, "Sample", "Cannot resolve serviceClassName")]
        [InlineData(Module, SampleClass, "Tests.INoSuchContract", "Sample", "failed to get contract")]
        [InlineData(Module, SampleClass + "WithAVeryLongNameIndeed", SampleContract, null, "maximum allowed is 64")]
        [InlineData(Module, SampleClass, SampleContract, "AnLdapNameThatIsFarLongerThanTheSixtyFourCharactersADirectoryTakes", "exceeds 64")]
        public void LoadRefusesABadConfigurationAndTheSiteTurnsFatal(string module, string serviceClass, string contract, string ldapName, string error)
        {
            // Each row breaks one part: a missing assembly, an unknown class, an unknown contract,
            // a class name over 64 characters with no LdapName given, and an LdapName over 64
            // characters. The long class name row expects the length error even though no such
            // class exists.
            var site = ReadSite(SiteXml(module, serviceClass, contract, ldapName));

            var response = (Response)site.Load("net.tcp", "localhost", SampleService.FreePort(), "vm", "AppServer");

            Assert.False(response.GetStatus());
            Assert.Contains(error, response.GetError());
            // After the failed load the site is fatal, and Initialize is refused.
            Assert.True(site.IsFatal());
            Assert.False(site.Initialize(new string[0], new object[0]).GetStatus());
        }

        [Fact]
        public void LoadFailsWhenThePortIsTaken()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var site = ReadSite(SiteXml());
                // The listener holds the port, so the host cannot bind it and Load fails.
                Assert.False(site.Load("net.tcp", "localhost", ((IPEndPoint)listener.LocalEndpoint).Port, "vm", "AppServer").GetStatus());
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ALoadThatFailsOnTheInternetHostReleasesTheNetTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Security is on and the internet port is held, so the HTTP host for the
            // internet-enabled contract cannot open.
            SecurityManager.Enabled = true;
            BindingHelper.InternetPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                var site = ReadSite(SiteXml(sampleOptions: "<EnableOnInternet>true</EnableOnInternet>"));
                var port = SampleService.FreePort();
                Assert.False(site.Load("net.tcp", "localhost", port, "vm", "AppServer").GetStatus());

                // Binding the same net.tcp port again succeeds only if the failed load closed the
                // host it had opened.
                var again = new TcpListener(IPAddress.Loopback, port);
                again.Start();
                again.Stop();
            }
            finally
            {
                SecurityManager.Enabled = false;
                BindingHelper.InternetPort = 0;
                listener.Stop();
            }
        }

        [Fact]
        public void TheLifecycleReachesTheServiceInOrder()
        {
            // Calls is static, so entries from earlier tests are cleared first.
            SampleService.Calls.Clear();
            var site = LoadedSite(SiteXml(), out _);

            Assert.True(site.Initialize(new[] { "Mode" }, new object[] { "test" }).GetStatus());
            Assert.True(site.BuildModel().GetStatus());
            Assert.True(site.Start().GetStatus());
            Assert.True(site.Stop().GetStatus());
            Assert.True(site.Uninitialize().GetStatus());
            site.Unload();

            // The service asked for a wait on the first Initialize, so the site called it again.
            var initialize = "Initialize:Mode," + SampleContract + "," + Control;
            // Each Initialize receives the passed names followed by the two contract names.
            Assert.Equal(new[] { initialize, initialize, "BuildModel", "Start", "Stop", "Uninitialize" }, SampleService.Calls);
        }

        [Fact]
        public void StepsOutOfOrderAreRefused()
        {
            var site = ReadSite(SiteXml());
            // Before Load every step is refused.
            Assert.False(site.BuildModel().GetStatus());
            Assert.False(site.Start().GetStatus());
            Assert.False(site.Stop().GetStatus());
            Assert.False(site.Uninitialize().GetStatus());

            Assert.True(site.Load("net.tcp", "localhost", SampleService.FreePort(), "vm", "AppServer").GetStatus());
            // After Load, Start is still refused because Initialize and BuildModel have not run.
            Assert.False(site.Start().GetStatus());
            // The refused steps were fatal, so Initialize reports that and does not reach the service.
            Assert.True(site.IsFatal());
            Assert.False(site.Initialize(new string[0], new object[0]).GetStatus());
            site.Unload();
        }

        [Fact]
        public void ASiteWithoutServiceControlRunsAloneAndStopClosesItsHost()
        {
            SampleService.Calls.Clear();
            // Without the control interface the site carries out the lifecycle steps on its own.
            var site = LoadedSite(SiteXml(control: false), out _);
            var sample = (ISample)ProxyLoader.GetInterface(ProxyInfos(site)[0].ServiceAddress, typeof(ISample));

            Assert.True(site.Initialize(new string[0], new object[0]).GetStatus());
            Assert.True(site.BuildModel().GetStatus());
            Assert.True(site.Start().GetStatus());
            Assert.Equal("up", sample.Echo("up"));
            Assert.True(site.Stop().GetStatus());
            Assert.True(site.Uninitialize().GetStatus());

            // No call reached the service, and after Stop the sample endpoint no longer answers.
            Assert.Empty(SampleService.Calls);
            Assert.ThrowsAny<Exception>(() => ((ISample)ProxyLoader.GetInterface(ProxyInfos(site)[0].ServiceAddress, typeof(ISample))).Echo("down"));
            site.Unload();
        }

        [Fact]
        public void AnUnloadedSiteLoadsAgainOnceItsConfigurationIsRead()
        {
            var site = LoadedSite(SiteXml(), out var port);
            site.Unload();
            // After Unload a second Load fails until the configuration is read again; then the
            // same port can be used.
            Assert.False(site.Load("net.tcp", "localhost", port, "vm", "AppServer").GetStatus());

            Assert.True(site.CreateServiceProvider(SiteXml()).GetStatus());
            Assert.True(site.Load("net.tcp", "localhost", port, "vm", "AppServer").GetStatus());

            var proxyInfos = ProxyInfos(site);
            // The reload publishes the two endpoints again, not four.
            Assert.Equal(2, proxyInfos.Length);
            Assert.Equal("again", ((ISample)ProxyLoader.GetInterface(proxyInfos[0].ServiceAddress, typeof(ISample))).Echo("again"));
            Assert.True(site.Initialize(new string[0], new object[0]).GetStatus());
            site.Unload();
        }

        [Fact]
        public void WithSecurityOnAnInternetContractGetsAnHttpEndpointWithMetadata()
        {
            SecurityManager.Enabled = true;
            // Free port for the HTTP host; it is reset together with security in finally.
            BindingHelper.InternetPort = SampleService.FreePort();
            try
            {
                var site = LoadedSite(SiteXml(sampleOptions: "<EnableOnInternet>true</EnableOnInternet>"), out _);
                // The HTTP address joins the internet port with the last Load name, the site and
                // the rest address.
                var url = "http://localhost:" + BindingHelper.InternetPort + "/AppServer/Site/ISample";

                var sample = new ChannelFactory<ISample>(new BasicHttpBinding(), url).CreateChannel();
                Assert.Equal("web", sample.Echo("web"));
                // The host also serves WSDL for the contract, while the net.tcp endpoint keeps
                // working.
                Assert.Contains("ISample", new WebClient().DownloadString(url + "?wsdl"));
                Assert.Equal("tcp", ((ISample)ProxyLoader.GetInterface(ProxyInfos(site)[0].ServiceAddress, typeof(ISample))).Echo("tcp"));
                site.Unload();
            }
            finally
            {
                SecurityManager.Enabled = false;
                BindingHelper.InternetPort = 0;
            }
        }
    }
}
