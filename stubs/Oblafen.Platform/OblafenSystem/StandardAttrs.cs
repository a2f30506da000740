// Stand-in for the platform directory's attribute factory (Oblafen.Platform.Core.OblafenSystem.Types), not the real platform code.
using Oblafen.Platform.Core.OblafenSystem.XmlItems;

namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    /// <summary>Makes the attributes of directory entries.</summary>
    public static class StandardAttrs
    {
        /// <summary>An attribute of the directory's schema, such as CN or displayName.</summary>
        public static IXmlItem CreateStandardAttribute(string name, string value)
        {
            return new XmlItem(name, value, false);
        }

        /// <summary>An attribute of the platform's own, such as RestAddress.</summary>
        public static IXmlItem CreateCustomAttribute(string name, string value)
        {
            return new XmlItem(name, value, true);
        }
    }
}
