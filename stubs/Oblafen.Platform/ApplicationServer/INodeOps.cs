// Stand-in for the platform directory's node operations (Oblafen.Platform.Core.DOR.Interfaces), not the real platform code.
namespace Oblafen.Platform.Core.DOR.Interfaces
{
    public static class INodeOps
    {
        /// <summary>OneLevel: the node's children; Subtree: the node and all below it.</summary>
        public enum Scope
        {
            OneLevel,
            Subtree,
        }
    }
}
