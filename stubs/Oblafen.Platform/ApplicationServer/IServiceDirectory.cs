// Stand-in for the platform's service directory (Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces), not the real platform code.
namespace Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces
{
    /// <summary>The services of one application server.</summary>
    public interface IServiceDirectory
    {
        /// <summary>The service for an interface name (short or full), or null; throws when the server is not running.</summary>
        object GetProvider(string interfaceName);
    }
}
