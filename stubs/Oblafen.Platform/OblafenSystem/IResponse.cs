// Stand-in for the platform's response interface (Oblafen.Platform.Core.OblafenSystem), not the real platform code.
namespace Oblafen.Platform.Core.OblafenSystem
{
    /// <summary>Outcome of a platform call: its status, whether it is complete and how long to wait before asking again.</summary>
    public interface IResponse
    {
        bool GetStatus();
        bool IsComplete();
        /// <summary>Milliseconds to wait before the caller looks again.</summary>
        int GetWait();
    }
}
