// Stand-in for the platform directory's public info interface (Oblafen.Platform.Core.DOR), not the real platform code.
using Oblafen.Platform.Core.OblafenSystem.XmlItems;

namespace Oblafen.Platform.Core.DOR
{
    /// <summary>Something that publishes attributes to the directory.</summary>
    public interface IPublicInfo
    {
        IXmlItemList GetAttributes();
    }
}
