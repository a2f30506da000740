// Stand-in for the platform's directory resource (Oblafen.Platform.Core.DOR.Types), not the real platform code.
using Oblafen.Platform.Core.DOR.Interfaces;

namespace Oblafen.Platform.Core.DOR.Types
{
    /// <summary>The directory entry that a service call is about, by its URL address.</summary>
    public class DirectoryResource
    {
        public DirectoryResource(string urlAddress)
        {
            Address = urlAddress;
        }

        public DirectoryResource(string urlAddress, ILocalDirectory directory)
            : this(urlAddress)
        {
            Directory = directory;
        }

        public DirectoryResource(INode node)
            : this(node.GetUrlAddress())
        {
        }

        public string Address { get; private set; }

        public ILocalDirectory Directory { get; private set; }
    }
}
