// Stand-in for an attribute of a platform directory entry (Oblafen.Platform.Core.DOR.Types), not the real platform code.
using Oblafen.Platform.Core.OblafenSystem;

namespace Oblafen.Platform.Core.DOR.Types
{
    public class DirectoryAttribute : IXmlItem
    {
        public DirectoryAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
