// Stand-in for the platform directory's attribute item (Oblafen.Platform.Core.OblafenSystem), not the real platform code.
namespace Oblafen.Platform.Core.OblafenSystem
{
    /// <summary>One named attribute of a directory entry.</summary>
    public interface IXmlItem
    {
        string Name { get; }
        string Value { get; }
    }
}
