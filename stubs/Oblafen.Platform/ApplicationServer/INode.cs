// Stand-in for the platform directory's node handle (Oblafen.Platform.Core.DOR.Interfaces), not the real platform code.
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.Security;

namespace Oblafen.Platform.Core.DOR.Interfaces
{
    /// <summary>One entry of the directory; every call goes to the server.</summary>
    public interface INode
    {
        /// <summary>The relative name, such as "CN=Equipment".</summary>
        string Name();

        string DisplayName();

        string GetUrlAddress();

        /// <summary>The named attribute, or null when the node has none.</summary>
        IXmlItem GetAttribute(string name);

        INode[] Nodes();

        INode GetParent();

        /// <summary>The node at a URL address anywhere in the directory, or null.</summary>
        INode LookupNode(string urlAddress);

        /// <summary>Nodes in the scope whose attributes equal the given values; maxCount below 1 means no limit.</summary>
        INode[] Query(INodeOps.Scope scope, int maxCount, string[] attributeNames, object[] attributeValues, SecureSearchContext context);

        /// <summary>True when the node has every given classification.</summary>
        bool HasClassification(string[] classifications);
    }
}
