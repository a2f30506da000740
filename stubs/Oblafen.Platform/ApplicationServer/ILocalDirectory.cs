// Stand-in for the platform's local directory (Oblafen.Platform.Core.DOR.Interfaces), not the real platform code.
using Oblafen.Platform.Core.Security;

namespace Oblafen.Platform.Core.DOR.Interfaces
{
    public interface ILocalDirectory
    {
        /// <summary>Nodes in the scope under the branch that have every given classification.</summary>
        INode[] QueryClassification(string branchAddress, INodeOps.Scope scope, int maxCount, string[] classifications, SecureSearchContext context);

        /// <summary>The service behind a node, by interface name (short or full), or null.</summary>
        object GetInterface(INode node, string interfaceName);
    }
}
