/*
 * Hosts a one-operation echo contract and implements the lifecycle interface by appending each
 * call's name to a static list, which the site tests clear and read back to check order. The first
 * Initialize asks the site for a wait. FreePort hands out a loopback port the system has just
 * assigned.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.Server.Interfaces;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace Oblafen.Platform.Core.Server.Sites.Tests
{
    [ServiceContract]
    public interface ISample
    {
        [OperationContract]
        string Echo(string text);
    }

    /// <summary>The service the tests' sites host; it records the lifecycle calls it gets.</summary>
    public class SampleService : ISample, IServiceControl
    {
        /// <summary>
        /// Static, so it is shared by every site and test; tests that read it clear it first.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public string Echo(string text) { return text; }

        /// <summary>The first call asks the site to wait and call again.</summary>
        public IResponse Initialize(string[] names, object[] values)
        {
            Calls.Add("Initialize:" + string.Join(",", names));
            // Count is 1 only for the first entry since the list was last cleared, so only that
            // call gets a wait of 10.
            return new AppResponse { Wait = Calls.Count == 1 ? 10 : 0 };
        }

        public IResponse BuildModel() { return record("BuildModel"); }
        public IResponse Start() { return record("Start"); }
        public IResponse Stop() { return record("Stop"); }
        public IResponse Uninitialize() { return record("Uninitialize"); }

        static IResponse record(string call)
        {
            Calls.Add(call);
            return new AppResponse();
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // caller can bind the port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
