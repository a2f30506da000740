// Stand-in for the platform's application server state (Oblafen.Platform.Core.ClientTools.ServiceDirectory), not the real platform code.
namespace Oblafen.Platform.Core.ClientTools.ServiceDirectory
{
    public enum ServerState
    {
        AppServerStopped,
        AppServerRunning,
    }

    public class AppServerState
    {
        public AppServerState(ServerState state)
        {
            State = state;
        }

        public ServerState State { get; private set; }
    }
}
