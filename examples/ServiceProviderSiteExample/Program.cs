/*
 * Plays the application server's part for a WCF service provider site in one process. It loads the
 * site from site.xml, opens it on a net.tcp base address, and runs it through Initialize (passing
 * a "Greeting" value), BuildModel and Start. It then calls every endpoint that exposes IGreeter
 * through a proxy, and finally runs Stop, Uninitialize and Unload. The print helper reports each
 * lifecycle step's IResponse.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Oblafen.Platform.Core.Loader;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.OblafenSystem.IConfigUtils;
using Oblafen.Platform.Core.Server.Sites;

namespace ServiceProviderSiteExample
{
    /// <summary>Does the application server's part: loads the site of site.xml, drives its service, and calls it.</summary>
    class Program
    {
        static int Main(string[] args)
        {
            // A first argument that is not a number makes int.Parse throw; with no argument,
            // freePort picks the port.
            var port = args.Length > 0 ? int.Parse(args[0]) : freePort();
            var site = new WCFServiceProviderSite { BaseUrl = "net.tcp://localhost:" + port + "/AppServer" };

            // site.xml is taken from the application's base directory, not the working directory,
            // so the example runs from any folder.
            print("CreateServiceProvider", site.CreateServiceProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site.xml")));
            Console.WriteLine("InquireAsync: " + site.InquireAsync());
            print("Load", site.Load("net.tcp", "localhost", port, "vm", "AppServer"));
            print("Initialize", site.Initialize(new[] { "Greeting" }, new object[] { "Good day" }));
            print("BuildModel", site.BuildModel());
            print("Start", site.Start());

            // Only endpoints whose interface name equals IGreeter's full name get a proxy and a
            // Greet call; the others are just listed.
            foreach (var data in site.GetEndpoints())
            {
                var proxyInfo = (ConfigReference)data.GetObject();
                Console.WriteLine("Endpoint: " + proxyInfo.ServiceAddress);
                if (proxyInfo.SimpleInterfaceName == typeof(IGreeter).FullName)
                {
                    var greeter = (IGreeter)ProxyLoader.GetInterface(proxyInfo.ServiceAddress, typeof(IGreeter));
                    Console.WriteLine("Greet: " + greeter.Greet("Ada"));
                }
            }

            // Unload returns no response, so its completion is printed directly.
            print("Stop", site.Stop());
            print("Uninitialize", site.Uninitialize());
            site.Unload();
            Console.WriteLine("Unload: done");
            return 0;
        }

        static void print(string step, IResponse response)
        {
            // The as-cast leaves error null for an IResponse that is not a Response, so only OK or
            // failed is printed.
            var error = (response as Response)?.GetError();
            Console.WriteLine(step + ": " + (response.GetStatus() ? "OK" : "failed") + (string.IsNullOrEmpty(error) ? "" : " (" + error + ")"));
        }

        static int freePort()
        {
            // Port 0 lets the operating system choose a free loopback port; the listener stops
            // before returning so the site can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
