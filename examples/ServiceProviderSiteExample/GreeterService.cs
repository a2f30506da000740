using System;
using System.ServiceModel;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.Server.Interfaces;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace ServiceProviderSiteExample
{
    [ServiceContract]
    public interface IGreeter
    {
        [OperationContract]
        string Greet(string name);
    }

    /// <summary>The sample service the site hosts: it greets, and prints each lifecycle call it gets.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class GreeterService : IGreeter, IServiceControl
    {
        // Static: under Mono each endpoint of a single-instance service gets an instance of its own.
        static string _greeting = "Hello";
        static bool _waited;

        public string Greet(string name) { return _greeting + ", " + name; }

        /// <summary>The first call asks the site to wait and call again; the second takes the greeting from the values.</summary>
        public IResponse Initialize(string[] names, object[] values)
        {
            Console.WriteLine("  service: Initialize(" + string.Join(", ", names) + ")");
            if (!_waited)
            {
                _waited = true;
                return new AppResponse { Wait = 200 };
            }
            var index = Array.IndexOf(names, "Greeting");
            if (index >= 0)
                _greeting = (string)values[index];
            return new AppResponse();
        }

        public IResponse BuildModel() { return said("BuildModel"); }

        public IResponse Start() { return said("Start"); }

        public IResponse Stop() { return said("Stop"); }

        public IResponse Uninitialize() { return said("Uninitialize"); }

        static IResponse said(string operation)
        {
            Console.WriteLine("  service: " + operation);
            return new AppResponse();
        }
    }
}
