// Stand-in for the application server's fault (Oblafen.Platform.Core.Server.Interfaces), not the real platform code.
using System.Runtime.Serialization;

namespace Oblafen.Platform.Core.Server.Interfaces
{
    /// <summary>Fault a service raises when the server cannot go on.</summary>
    [DataContract]
    public class ServerCannotProceedFault
    {
    }
}
