// Stand-in for the platform's interface data types (Oblafen.Platform.Core.OblafenSystem.Types), not the real platform code.
namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    public enum SysInterfaceType
    {
        String,
        Int8,
        Int16,
        Int32,
        Int64,
        UInt8,
        UInt16,
        UInt32,
        Double,
        Float,
        Bool,
        DateTime,
    }
}
