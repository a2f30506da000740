// Stand-in for the platform's value quality (Oblafen.Platform.Core.OblafenSystem.Types), not the real platform code.
namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    public enum PlatformQuality
    {
        Bad,
        Good,
        PlatformDisConnected,
    }
}
