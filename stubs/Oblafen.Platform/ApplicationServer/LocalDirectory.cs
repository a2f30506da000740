// Stand-in for the platform's local directory service, not the real platform code.
using System.Linq;
using Oblafen.Platform.Core.DOR.Interfaces;
using Oblafen.Platform.Core.Security;

namespace Oblafen.Platform.ApplicationServer
{
    internal class LocalDirectory : ILocalDirectory
    {
        private readonly PlatformServer _server;

        public LocalDirectory(PlatformServer server)
        {
            _server = server;
        }

        public INode[] Branches()
        {
            _server.EnsureRunning();
            return _server.Branches.ToArray<INode>();
        }

        public INode[] QueryClassification(string branchAddress, INodeOps.Scope scope, int maxCount, string[] classifications, SecureSearchContext context)
        {
            _server.EnsureRunning();
            DirectoryEntry branch = _server.FindEntry(branchAddress);
            if (branch == null)
            {
                return new INode[0];
            }
            return DirectoryEntry.Take(branch.InScope(scope).Where(e => e.HasClassification(classifications)), maxCount);
        }

        public object GetInterface(INode node, string interfaceName)
        {
            _server.EnsureRunning();
            return node == null ? null : _server.GetProvider(interfaceName);
        }
    }
}
