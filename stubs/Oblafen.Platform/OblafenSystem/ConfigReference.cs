// Stand-in for the platform's proxy record (Oblafen.Platform.Core.OblafenSystem.IConfigUtils), not the real platform code.
using System;

namespace Oblafen.Platform.Core.OblafenSystem.IConfigUtils
{
    /// <summary>Where a service's contract can be reached: the record a client's proxy is built from.</summary>
    [Serializable]
    public class ConfigReference
    {
        public ConfigReference() { }

        public ConfigReference(string name, string providerName, string serviceAddress, string assemblyName,
            string interfaceName, string className)
        {
            Name = name;
            ProviderName = providerName;
            ServiceAddress = serviceAddress;
            AssemblyName = assemblyName;
            InterfaceName = interfaceName;
            ClassName = className;
        }

        public string Name { get; set; }
        public string ProviderName { get; set; }
        public string ServiceAddress { get; set; }
        public string AssemblyName { get; set; }
        /// <summary>The contract's name as the type catalog resolves it.</summary>
        public string InterfaceName { get; set; }
        public string ClassName { get; set; }
        public string SimpleInterfaceName { get; set; }
        public string LdapName { get; set; }
        public string TransportType { get; set; }
        public string DefaultProviderName { get; set; }
        public string LogicalProviderName { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
